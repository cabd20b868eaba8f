using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_DetectHeight statement.
    /// </summary>
    public class DetectHeightGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="DetectHeightGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public DetectHeightGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_DetectHeight statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The search values are emitted as argument text, so they may be literals or variable
            // references.
            StatementInstance instance = segment.StatementInstance;

            // Define the detection arguments
            string quickMode = GetArgumentValueType(instance, "QuickMode");
            string maximumSearchDistance = GetArgumentValueType(instance, "MaximumSearchDistance");
            string maximumForce = GetArgumentValueType(instance, "MaximumForce");
            GplLocationLink destinationLocation = instance.GetInputArgument<GplLocationLink>("Location");

            // Define our variable and add it to our segment
            string locationVar = "@TARGET_LOCATION@";
            // The local variable has no output binding; it only carries the detected location to
            // the copy line below.
            segment.AddVariable(locationVar, "heightLocation", "");

            // Local location variable
            segment.Lines.Add("Dim " + locationVar + " As Location");

            // Do the detection routine and get the returned location
            string mainLine = locationVar + " = Motion_DetectHeight(" + quickMode + ", " + maximumSearchDistance + ", " + maximumForce + ")";
            // The detection result must be stored before the copy line reads its six fields.
            segment.Lines.Add(mainLine);

            // Add the new location to the target location
            segment.Lines.Add(destinationLocation.Name + ".XYZ(" + locationVar + ".X, " + locationVar + ".Y, " + locationVar + ".Z, " + locationVar + ".Yaw, " + locationVar + ".Pitch, " + locationVar + ".Roll)");
        }
    }
}
