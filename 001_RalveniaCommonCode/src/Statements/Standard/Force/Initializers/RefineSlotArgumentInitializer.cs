/*
 * Fills in default input arguments for a slot-refinement statement instance, one argument per
 * OnInitialize call, matched by exact name, and leaves unknown names untouched. The defaults turn
 * on refinement for depth, width and height. Each of the three has its own force and maximum
 * distance, and a shared retract and a search delay complete the set.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Initializers
{
    public class RefineSlotArgumentInitializer : StatementArgumentInitializerBase
    {
        public RefineSlotArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Input Arguments

            if ( argumentName == "RefineDepth" )
            {
                // All three refine flags default to true, so every dimension is refined unless one
                // is switched off.
                instance.SetInputArgument("RefineDepth", true);
            }
            if ( argumentName == "RefineWidth" )
            {
                instance.SetInputArgument("RefineWidth", true);
            }
            if ( argumentName == "RefineHeight" )
            {
                instance.SetInputArgument("RefineHeight", true);
            }
            if ( argumentName == "DepthForce" )
            {
                instance.SetInputArgument("DepthForce", 5.0);
            }
            if ( argumentName == "WidthForce" )
            {
                instance.SetInputArgument("WidthForce", 5.0);
            }
            if ( argumentName == "HeightForce" )
            {
                // HeightForce defaults to 15.0, three times the 5.0 used for depth and width.
                instance.SetInputArgument("HeightForce", 15.0);
            }
            if ( argumentName == "MaxDepthDistance" )
            {
                instance.SetInputArgument("MaxDepthDistance", 50.0);
            }
            if ( argumentName == "Retract" )
            {
                instance.SetInputArgument("Retract", 10.0);
            }
            if ( argumentName == "MaxWidthDistance" )
            {
                instance.SetInputArgument("MaxWidthDistance", 50.0);
            }
            if ( argumentName == "MaxHeightDistance" )
            {
                instance.SetInputArgument("MaxHeightDistance", 50.0);
            }
            if ( argumentName == "SearchDelay" )
            {
                // SearchDelay is an int literal, unlike the double-valued distances and forces.
                instance.SetInputArgument("SearchDelay", 250);
            }
        }
    }
}
