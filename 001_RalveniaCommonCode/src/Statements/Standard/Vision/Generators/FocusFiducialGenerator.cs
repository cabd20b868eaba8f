/*
 * Emits the GPL lines for one focus-fiducial statement. Generate gathers numeric values and
 * process, tool and profile links from the statement instance, declares a Location placeholder and
 * assigns it the result of Vision_Sharpness_FocusFiducial. Only when UpdateLocation is true does
 * it copy that result into a chosen location. The copy line depends on the placeholder being
 * declared and assigned earlier in the same segment.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
    using Definition;
    using Generation;
    using Instances;
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Statements.Standard.Vision.Data;
    using Ralvenia.Common.Core.Language;

    public class FocusFiducialGenerator : StatementGeneratorBase
    {
        public FocusFiducialGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            var cameraNumberValue = GetArgumentValueType(statement, nameof(FocusFiducial.CameraNumber));
            var settlingTimeValue = GetArgumentValueType(statement, nameof(FocusFiducial.SettlingTime));
            var fiducialProcess = statement.GetInputArgument<VisionProcessLink>(nameof(FocusFiducial.FiducialProcess));
            var fiducailTool = statement.GetInputArgument<VisionToolLink>(nameof(FocusFiducial.FiducialTool));
            var sharpnessProcess = statement.GetInputArgument<VisionProcessLink>(nameof(FocusFiducial.SharpnessProcess));
            var sharpnessTool = statement.GetInputArgument<VisionToolLink>(nameof(FocusFiducial.SharpnessTool));
            var arucoNumberValue = GetArgumentValueType(statement, nameof(FocusFiducial.ArucoNumber));
            var searchWindowSizeValue = GetArgumentValueType(statement, nameof(FocusFiducial.SearchWindowSize));
            var sharpnessThresholdValue = GetArgumentValueType(statement, nameof(FocusFiducial.SharpnessThreshold));
            var maximumIterationsValue = GetArgumentValueType(statement, nameof(FocusFiducial.MaximumIterations));
            var profile = statement.GetInputArgument<GplProfileLink>(nameof(FocusFiducial.Profile));

            var focusLocationVariable = @"@FOCUS_LOCATION@";
            // This placeholder gets string.Empty as its third argument, not an output argument
            // identifier wrapped in ^{...}^ as in the auto-adjust generator.
            segment.AddVariable(focusLocationVariable, @"focusLocation", string.Empty);

            segment.Lines.Add("Dim " + focusLocationVariable + " As Location");
            // Process and tool names are quoted, while the profile Name is written bare. The
            // argument order here must match the parameter order of
            // Vision_Sharpness_FocusFiducial.
            segment.Lines.Add(focusLocationVariable + " = Vision_Sharpness_FocusFiducial(" + cameraNumberValue + ", " + settlingTimeValue + ", \"" + fiducialProcess.Name + "\", \"" + fiducailTool.Name + "\",\"" + sharpnessProcess.Name + "\", \"" + sharpnessTool.Name + "\", " + arucoNumberValue + ", " + searchWindowSizeValue + ", " + sharpnessThresholdValue + ", " + maximumIterationsValue + ", " + profile.Name + ")");

            // UpdateLocation is read as a bool. When it is false, the focus result stays only in
            // the placeholder variable and Location is never read.
            var updateLocation = statement.GetInputArgument<bool>(nameof(FocusFiducial.UpdateLocation));
            if(updateLocation)
            {
                var location = statement.GetInputArgument<GplLocationLink>(nameof(FocusFiducial.Location));
                // All six components of the result, X, Y, Z, Yaw, Pitch and Roll, are passed to
                // the target location's XYZ in that order.
                segment.Lines.Add(location.Name + ".XYZ(" + focusLocationVariable + ".X, " + focusLocationVariable + ".Y, " + focusLocationVariable + ".Z, " + focusLocationVariable + ".Yaw, " + focusLocationVariable + ".Pitch, " + focusLocationVariable + ".Roll)");
            }
        }
    }
}
