/*
 * Sets the row, column and layer index arguments of a statement instance to 1, handling one
 * argument name per OnInitialize call and ignoring the others.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class PalletIndexArgumentInitializer : StatementArgumentInitializerBase
    {
        public PalletIndexArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // With no default branch, an unrecognized name is a silent no-op.
            switch (argumentName)
            {
                case "RowIndex":
                    // These are integer literals, so all three indices are stored as int.
                    instance.SetInputArgument("RowIndex", 1);
                    break;

                case "ColumnIndex":
                    instance.SetInputArgument("ColumnIndex", 1);
                    break;

                case "LayerIndex":
                    instance.SetInputArgument("LayerIndex", 1);
                    break;
            }
        }
    }
}
