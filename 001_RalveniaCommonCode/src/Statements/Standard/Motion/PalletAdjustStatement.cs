/*
 * Defines the pallet adjust statement: its identifier, translated name, description and motion
 * category, and three required inputs (a pallet and two locations). PalletAdjustGenerator reads
 * those inputs back through the same constants. The statement also supplies the short argument
 * text shown for an instance and names the one embedded resource it needs.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class PalletAdjustStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_PalletAdjust";

        /// <summary>
        /// PalletAdjustGenerator fetches argument values by these strings. Both sides stay in step
        /// only because both refer to these constants.
        /// </summary>
        public const string Argument_Pallet = "Pallet";
        public const string Argument_FirstSlotLocation = "FirstSlotLocation";
        public const string Argument_CurrentLocation = "CurrentLocation";

        public PalletAdjustStatement(
            ILanguageService languageService) : base(languageService,
            Statement_Identifier,
            "Code_PalletAdjustStatement_DisplayName",
            "Code_PalletAdjustStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Motion");

            AddInputArgument<GplPalletLink>(Argument_Pallet, "Code_PalletAdjustStatement_Argument_Pallet", true);
            AddInputArgument<GplLocationLink>(Argument_FirstSlotLocation, "Code_PalletAdjustStatement_Argument_FirstSlotLocation", true);
            AddInputArgument<GplLocationLink>(Argument_CurrentLocation, "Code_PalletAdjustStatement_Argument_CurrentLocation", true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            GplPalletLink pallet = instance.GetInputArgument<GplPalletLink>(Argument_Pallet);

            // Shows the pallet's name, or a translated placeholder when no pallet is set, so an
            // unfinished instance still gets a label.
            return pallet?.Name ?? Translate("Code_PalletAdjustStatement_UndefinedPallet");
        }
        /// <summary>
        /// The returned identifier matches the GUID held by PalletAdjustResource.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[]
            {
                PalletAdjustResource.ResourceIdentifier
            };
        }
    }
}
