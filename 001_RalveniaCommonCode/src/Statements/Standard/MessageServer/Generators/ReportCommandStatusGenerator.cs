/*
 * Generates the MessageServer_MarkCommandDone call that reports how the current command finished.
 * The Status input picks the pair of code and payload. Success, Error and Custom supply a code and
 * a message string. The other statuses report code 0 with the value of a linked pallet, profile,
 * location, numeric or string variable.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Code.DataTypes.Gpl;

    public class ReportCommandStatusGenerator : StatementGeneratorBase
    {
        public ReportCommandStatusGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            MessageStatus messageStatus = instance.GetInputArgument<MessageStatus>("Status");
            // All three texts are fetched before the switch for every status, though only Error
            // and Custom use them.
            string customCodeValueType = GetArgumentValueType(instance, "CustomCode");
            string errorCodeValueType = GetArgumentValueType(instance, "ErrorCode");
            string errorMessageValueType = GetArgumentValueType(instance, "ErrorMessage");

            switch (messageStatus)
            {
                case MessageStatus.Success:
                    // Success always reports code 0 with an empty message.
                    segment.Lines.Add("MessageServer_MarkCommandDone(0, \"\")");
                    break;
                case MessageStatus.Error:
                    // The error message text is placed between double quotes, while the error code
                    // is inserted as is.
                    segment.Lines.Add($"MessageServer_MarkCommandDone({errorCodeValueType}, \"{errorMessageValueType}\")");
                    break;
                case MessageStatus.Custom:
                    segment.Lines.Add($"MessageServer_MarkCommandDone({customCodeValueType}, \"\")");
                    break;
                case MessageStatus.Pallet:
                    {
                        // Pallet, Profile, Location and String pass the linked variable's Name
                        // without quotes, so the generated call refers to that variable rather
                        // than to a literal.
                        GplPalletLink pallet = instance.GetInputArgument<GplPalletLink>("PalletVariable");

                        segment.Lines.Add(
                            $"MessageServer_MarkCommandDone(0, {pallet.Name})");
                        break;
                    }
                case MessageStatus.Profile:
                    {
                        GplProfileLink profile = instance.GetInputArgument<GplProfileLink>("ProfileVariable");

                        segment.Lines.Add(
                            $"MessageServer_MarkCommandDone(0, {profile.Name})");
                        break;
                    }
                case MessageStatus.Location:
                    {
                        GplLocationLink location = instance.GetInputArgument<GplLocationLink>("LocationVariable");

                        segment.Lines.Add(
                            $"MessageServer_MarkCommandDone(0, {location.Name})");
                        break;
                    }
                case MessageStatus.Integer:
                case MessageStatus.Single:
                case MessageStatus.Double:
                    {
                        // The three numeric statuses share the single NumericVariable argument.
                        // Its name is wrapped in CStr, so the value is sent as text.
                        GplNumericVariableLink numericVariable = instance.GetInputArgument<GplNumericVariableLink>("NumericVariable");

                        segment.Lines.Add(
                                $"MessageServer_MarkCommandDone(0, CStr({numericVariable.Name}))");
                        break;
                    }
                case MessageStatus.String:
                    {
                        GplStringVariableLink stringVariable = instance.GetInputArgument<GplStringVariableLink>("StringVariable");

                        segment.Lines.Add($"MessageServer_MarkCommandDone(0, {stringVariable.Name})");
                        break;
                    }
            }
        }
    }
}
