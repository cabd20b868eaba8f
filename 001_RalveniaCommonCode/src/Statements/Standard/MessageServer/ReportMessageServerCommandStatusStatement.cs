/*
 * Defines the statement that reports the status of a message-server command. Its Status input
 * selects which of the other inputs applies. The error code and message belong to Error, the
 * custom code to Custom, and one variable link belongs to each value-carrying status.
 * IsInputArgumentVisible and StatementArgumentText both branch on the same Status value.
 * ReportCommandStatusValidator uses these constants to check the selected link. The statement
 * depends on the shared message-server resource.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class ReportMessageServerCommandStatusStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerReportStatus";

        /// <summary>
        /// Input identifiers. The validator refers to the link inputs through these constants, and
        /// their values match the literal names the get-argument generator reads.
        /// </summary>
        public const string Argument_Status = @"Status";
        public const string Argument_CustomCode = @"CustomCode";
        public const string Argument_ErrorCode = @"ErrorCode";
        public const string Argument_ErrorMessage = @"ErrorMessage";
        public const string Argument_NumericVariable = @"NumericVariable";
        public const string Argument_StringVariable = @"StringVariable";
        public const string Argument_Profile = @"ProfileVariable";
        public const string Argument_Pallet = @"PalletVariable";
        public const string Argument_Location = @"LocationVariable";

        public ReportMessageServerCommandStatusStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_ReportMessageServerCommandStatusStatement_DisplayName", "Code_ReportMessageServerCommandStatusStatement_Description")
        {
            // Status is the only Configuration input. The rest are Operation inputs whose
            // relevance depends on it.
            AddInputArgument<MessageStatus>(Argument_Status, "Code_ReportMessageServerCommandStatusStatement_Argument_Status", StatementInputArgumentCategories.Configuration, true);

            AddInputArgument<int>(Argument_CustomCode, "Code_ReportMessageServerCommandStatusStatement_Argument_CustomCode", StatementInputArgumentCategories.Operation, true);
            AddInputArgument<int>(Argument_ErrorCode, "Code_ReportMessageServerCommandStatusStatement_Argument_ErrorCode", StatementInputArgumentCategories.Operation, true);
            AddInputArgument<string>(Argument_ErrorMessage, "Code_ReportMessageServerCommandStatusStatement_Argument_ErrorMessage", StatementInputArgumentCategories.Operation, true);
            // The variable links are registered with false as the last argument, unlike the code
            // and message inputs above, which pass true.
            AddInputArgument<GplNumericVariableLink>(Argument_NumericVariable, "Code_ReportMessageServerCommandStatusStatement_Argument_NumericVariable", StatementInputArgumentCategories.Operation, false);
            AddInputArgument<GplStringVariableLink>(Argument_StringVariable, "Code_ReportMessageServerCommandStatusStatement_Argument_StringVariable", StatementInputArgumentCategories.Operation, false);
            AddInputArgument<GplProfileLink>(Argument_Profile, "Code_ReportMessageServerCommandStatusStatement_Argument_Profile", StatementInputArgumentCategories.Operation, false);
            AddInputArgument<GplPalletLink>(Argument_Pallet, "Code_ReportMessageServerCommandStatusStatement_Argument_Pallet", StatementInputArgumentCategories.Operation, false);
            AddInputArgument<GplLocationLink>(Argument_Location, "Code_ReportMessageServerCommandStatusStatement_Argument_Location", StatementInputArgumentCategories.Operation, false);
        }

        /// <summary>
        /// Decides editor visibility per input. Status is always shown so the user can change it.
        /// Each other input is shown only when it belongs to the current status. A status with no
        /// case here, or any unknown identifier, yields false.
        /// </summary>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            if (argumentIdentifier == Argument_Status)
            {
                return true;
            }

            var visible = false;
            var argumentType = instance.GetInputArgument<MessageStatus>(Argument_Status);
            switch (argumentType)
            {
                case MessageStatus.Error:
                    // Error is the only status that makes two inputs visible.
                    visible = argumentIdentifier == Argument_ErrorCode || argumentIdentifier == Argument_ErrorMessage; break;
                case MessageStatus.Custom:
                    visible = argumentIdentifier == Argument_CustomCode; break;
                case MessageStatus.Pallet:
                    visible = argumentIdentifier == Argument_Pallet; break;
                case MessageStatus.Profile:
                    visible = argumentIdentifier == Argument_Profile; break;
                case MessageStatus.Location:
                    visible = argumentIdentifier == Argument_Location; break;
                // Integer, Single and Double share the single numeric variable input. The kind of
                // number is carried by the status, not by the link.
                case MessageStatus.Integer:
                case MessageStatus.Single:
                case MessageStatus.Double:
                    visible = argumentIdentifier == Argument_NumericVariable; break;
                case MessageStatus.String:
                    visible = argumentIdentifier == Argument_StringVariable; break;
            }

            return visible;
        }

        /// <summary>
        /// Starts from the translated status name, or an empty string if the translation is null,
        /// then appends a space and the detail for that status. For example, Error with error code
        /// 12 gives "&lt;translated Error&gt; 12". A status with no case returns just the name.
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var type = instance.GetInputArgument<MessageStatus>(Argument_Status);
            var typeName = Translate(type) ?? "";

            switch (type)
            {
                case MessageStatus.Error:
                    var errorCode = FormatArgumentText(statementRegistry, state, instance, Argument_ErrorCode);
                    typeName += $" {errorCode}";
                    break;
                case MessageStatus.Custom:
                    var customCode = FormatArgumentText(statementRegistry, state, instance, Argument_CustomCode);
                    typeName += $" {customCode}";
                    break;
                case MessageStatus.Pallet:
                    // A missing link is shown with a translated placeholder instead of throwing,
                    // so half-configured statements can still be displayed.
                    var pallet = instance.GetInputArgument<GplPalletLink>(Argument_Pallet)?.Name ?? Translate("Code_ReportMessageServerCommandStatusStatement_UnknownPallet");
                    typeName += $" {pallet}";
                    break;
                case MessageStatus.Profile:
                    var profile = instance.GetInputArgument<GplProfileLink>(Argument_Profile)?.Name ?? Translate("Code_ReportMessageServerCommandStatusStatement_UnknownProfile");
                    typeName += $" {profile}";
                    break;
                case MessageStatus.Location:
                    var location = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_ReportMessageServerCommandStatusStatement_UnknownLocation");
                    typeName += $" {location}";
                    break;
                case MessageStatus.Integer:
                case MessageStatus.Single:
                case MessageStatus.Double:
                    // Numeric and string statuses share the same unknown-variable placeholder key.
                    var numeric = instance.GetInputArgument<GplNumericVariableLink>(Argument_NumericVariable)?.Name ?? Translate("Code_ReportMessageServerCommandStatusStatement_UnknownVariable");
                    typeName += $" {numeric}";
                    break;
                case MessageStatus.String:
                    var str = instance.GetInputArgument<GplStringVariableLink>(Argument_StringVariable)?.Name ?? Translate("Code_ReportMessageServerCommandStatusStatement_UnknownVariable");
                    typeName += $" {str}";
                    break;
            }

            return typeName;
        }

        /// <summary>
        /// Only the shared message-server resource is needed, whatever the status.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}
