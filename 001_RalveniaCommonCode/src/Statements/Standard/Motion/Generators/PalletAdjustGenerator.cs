/*
 * Generates the code for a pallet adjust statement. It reads the pallet link and two location
 * links from the statement instance and writes one Pallet_Adjust call with their names as
 * arguments.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class PalletAdjustGenerator : Definition.StatementGeneratorBase
    {
        public PalletAdjustGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance statementInstance = segment.StatementInstance;
            GplPalletLink pallet = statementInstance.GetInputArgument<GplPalletLink>(PalletAdjustStatement.Argument_Pallet);
            GplLocationLink firstSlotLocation = statementInstance.GetInputArgument<GplLocationLink>(PalletAdjustStatement.Argument_FirstSlotLocation);
            GplLocationLink currentLocation = statementInstance.GetInputArgument<GplLocationLink>(PalletAdjustStatement.Argument_CurrentLocation);

            // Each link's Name is read directly, so all three links must be non-null. For example,
            // pallet P1 with locations A and B gives Pallet_Adjust(P1, A, B).
            segment.Lines.Add("Pallet_Adjust("
                + pallet.Name
                + ", " + firstSlotLocation.Name
                + ", " + currentLocation.Name
                + ")"
            );
        }
    }
}
