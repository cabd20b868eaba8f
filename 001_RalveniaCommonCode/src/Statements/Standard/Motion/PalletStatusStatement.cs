using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Statement for pallet status statement
    /// </summary>
    public class PalletStatusStatement : StatementDefinitionBase
    {
        /// <summary>
        /// Identifier used to register and look up this statement. Changing it detaches statements
        /// that were already saved under the old value.
        /// </summary>
        public const string Statement_Identifier = "GPL_PalletStatus";

        // Argument identifiers must be unique for this statement alone
        public const string Argument_Pallet = "Pallet";
        /// <summary>
        /// Output identifier strings are the keys stored with programs. Renaming one breaks
        /// references to the output in existing sequences.
        /// </summary>
        public const string Output_AtRowEnd = "AtRowEnd";
        public const string Output_AtColumnEnd = "AtColumnEnd";
        public const string Output_AtLayerEnd = "AtLayerEnd";
        public const string Output_AtPalletEnd = "AtPalletEnd";
        /// <summary>
        /// The identifier string is kept exactly as written, because it is the stored key for this
        /// output.
        /// </summary>
        public const string Output_AtPalletBeginning = "AtPalletBeginnning";

        /// <summary>
        /// Initializes a new instance of the <see cref="PalletStatusStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service</param>
        public PalletStatusStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_PalletStatusStatement_DisplayName",
                 "Code_PalletStatusStatement_Description")
        {
            // Listed under Motion even though it only reports progress through the pallet.
            Category = Translate("Code_StatementCategory_Motion");

            // Version number of this statement's definition, kept with the definition.
            Version = 2;

            // Add input arguments to this statement (if any).
            // Input arguments must have unique identifiers within the statement.
            this.AddInputArgument<GplPalletLink>(Argument_Pallet, "Code_PalletStatusStatement_Argument_Pallet", "Code_InputArgumentCategory_Configuration", true);
            // The pallet status flags are exposed as int outputs rather than bool.
            this.AddOutputArgument<int>(Output_AtRowEnd, "Code_PalletStatusStatement_Output_AtRowEnd");
            this.AddOutputArgument<int>(Output_AtColumnEnd, "Code_PalletStatusStatement_Output_AtColumnEnd");
            this.AddOutputArgument<int>(Output_AtLayerEnd, "Code_PalletStatusStatement_Output_AtLayerEnd");
            this.AddOutputArgument<int>(Output_AtPalletEnd, "Code_PalletStatusStatement_Output_AtPalletEnd");
            this.AddOutputArgument<int>(Output_AtPalletBeginning, "Code_PalletStatusStatement_Output_AtPalletBeginning");
        }

        /// <inheritdoc />
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Needs only the pallet status resource.
            return new Guid[] { Resources.PalletStatusResource.ResourceIdentifier };
        }
    }
}
