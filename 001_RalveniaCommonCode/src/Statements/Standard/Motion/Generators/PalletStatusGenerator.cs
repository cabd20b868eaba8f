using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_PalletStatus statement.
    /// </summary>
    public class PalletStatusGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="PalletStatusGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public PalletStatusGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_PalletStatus statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // Each output argument is bound to a script variable through a placeholder name and a
            // ^{identifier}^ marker that is resolved later.
            StatementInstance instance = segment.StatementInstance;

            // Define the names of the variables we use output arguments
            GplPalletLink palletLink = instance.GetInputArgument<GplPalletLink>("Pallet");
            string atRowEndVarName = "@ATROWEND@";
            string atColEndVarName = "@ATCOLUMNEND@";
            // This placeholder text differs from the output name it carries; it must stay
            // identical in the AddVariable call and in the Dim and call lines below.
            string atLayerEndVarName = "@ATLAYERND@";
            string atPalletEndVarName = "@ATPALLETEND@";
            string atStartVarName = "@ATPALLETSTART@";

            // FindOutputArgument is used without a null check, so each of these output names must
            // exist on the statement definition.
            OutputArgumentInstance outputArg;
            outputArg = instance.FindOutputArgument("AtRowEnd"); 
            segment.AddVariable(atRowEndVarName, "atRowEnd", "^{" + outputArg.Identifier + "}^");

            outputArg = instance.FindOutputArgument("AtColumnEnd"); 
            segment.AddVariable(atColEndVarName, "atColumnEnd", "^{" + outputArg.Identifier + "}^");

            outputArg = instance.FindOutputArgument("AtLayerEnd");
            segment.AddVariable(atLayerEndVarName, "atLayerEnd", "^{" + outputArg.Identifier + "}^");

            outputArg = instance.FindOutputArgument("AtPalletEnd"); 
            segment.AddVariable(atPalletEndVarName, "atPalletEnd", "^{" + outputArg.Identifier + "}^");

            // The output identifier is spelled with three n's and must match the definition
            // exactly or the lookup fails.
            outputArg = instance.FindOutputArgument("AtPalletBeginnning");
            segment.AddVariable(atStartVarName, "atPalletStart", "^{" + outputArg.Identifier + "}^");

            // Declare all the variables
            segment.Lines.Add("Dim " + atRowEndVarName + " As Integer");
            // The variables are declared before the call because the routine writes its five
            // results into them by position.
            segment.Lines.Add("Dim " + atColEndVarName + " As Integer");
            segment.Lines.Add("Dim " + atLayerEndVarName + " As Integer");
            segment.Lines.Add("Dim " + atPalletEndVarName + " As Integer");
            segment.Lines.Add("Dim " + atStartVarName + " As Integer");

            // Add the main line of code
            segment.Lines.Add("Pallet_Status(" + palletLink.Name + ", " +
                atRowEndVarName + ", " +
                atColEndVarName + ", " +
                atLayerEndVarName + ", " +
                atPalletEndVarName + ", " +
                atStartVarName + ")");
        }
    }
}
