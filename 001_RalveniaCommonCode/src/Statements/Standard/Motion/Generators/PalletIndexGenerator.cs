using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_PalletIndex statement.
    /// </summary>
    public class PalletIndexGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="PalletIndexGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public PalletIndexGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_PalletIndex statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // Only the three listed modes emit code; any other mode value adds no line.
            StatementInstance instance = segment.StatementInstance;

            // Define the mode argument
            PalletIndexMode mode = instance.GetInputArgument<PalletIndexMode>("Mode");
            string palletName = instance.GetInputArgument<GplPalletLink>("Pallet").Name;

            switch(mode)
            {
                // The row, column and layer indexes are emitted in that order.
                case PalletIndexMode.SetIndex:
                    // Optional arguments
                    string rowIndex = GetArgumentValueType(instance, "RowIndex");
                    string colIndex = GetArgumentValueType(instance, "ColumnIndex");
                    string layerIndex = GetArgumentValueType(instance, "LayerIndex");
                    segment.Lines.Add(palletName + ".PalletRowColLay(" + rowIndex + ", " + colIndex + ", " + layerIndex + ")");
                    break;

                // The script advances the pallet to its next position itself; no index is computed
                // here.
                case PalletIndexMode.NextIndex:
                    segment.Lines.Add(palletName + ".PalletNextPos()");
                    break;

                // Reset emits row, column and layer 1, 1, 1 as the starting index.
                case PalletIndexMode.Reset:
                    segment.Lines.Add(palletName + ".PalletRowColLay(1, 1, 1)");
                    break;
            }
        }
    }
}
