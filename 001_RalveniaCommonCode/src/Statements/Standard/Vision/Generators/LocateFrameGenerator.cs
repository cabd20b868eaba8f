/*
 * Generates code for the locate frame statement. It reads three value arguments as text, a
 * profile, three pairs of vision process and picture location, the target frame and a picking
 * surface location. It then declares a segment variable of type Location and assigns it the result
 * of one Vision_LocateFrame call. Finally it copies that location's X, Y, Z, Yaw, Pitch and Roll
 * into the frame's Loc.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
    public class LocateFrameGenerator : Definition.StatementGeneratorBase
    {
        public LocateFrameGenerator(ILanguageService languageService)
             : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance statementInstance = segment.StatementInstance;
            // These three values come back as strings from the base helper and are put into the
            // call unchanged, while the link arguments contribute only their Name.
            string cameraNumber = GetArgumentValueType(statementInstance, LocateFrameStatement.Argument_CameraNumber);
            string settlingTime = GetArgumentValueType(statementInstance, LocateFrameStatement.Argument_SettlingTime);
            string optimumDistanceToTarget = GetArgumentValueType(statementInstance, LocateFrameStatement.Argument_OptimumDistanceToTarget);

            GplProfileLink profile = statementInstance.GetInputArgument<GplProfileLink>(LocateFrameStatement.Argument_Profile);

            VisionProcessLink originVisionProcess = statementInstance.GetInputArgument<VisionProcessLink>(LocateFrameStatement.Argument_OriginVisionProcess);
            GplLocationLink originPicturePositionLocation = statementInstance.GetInputArgument<GplLocationLink>(LocateFrameStatement.Argument_OriginPicturePosition);
            VisionProcessLink xVisionProcess = statementInstance.GetInputArgument<VisionProcessLink>(LocateFrameStatement.Argument_XVisionProcess);
            GplLocationLink xPicturePositionLocation = statementInstance.GetInputArgument<GplLocationLink>(LocateFrameStatement.Argument_XPicturePosition);
            VisionProcessLink yVisionProcess = statementInstance.GetInputArgument<VisionProcessLink>(LocateFrameStatement.Argument_YVisionProcess);
            GplLocationLink yPicturePositionLocation = statementInstance.GetInputArgument<GplLocationLink>(LocateFrameStatement.Argument_YPicturePosition);

            GplFrameLink frame = statementInstance.GetInputArgument<GplFrameLink>(LocateFrameStatement.Argument_Frame);
            GplLocationLink pickingSurfaceLocation = statementInstance.GetInputArgument<GplLocationLink>(LocateFrameStatement.Argument_PickingSurfaceLocation);

            // Placeholder token used in every emitted line in place of a concrete variable name.
            // It is registered just below through AddVariable together with the name
            // frameLocation.
            string frameLocationVar = "@FRAME_LOCATION@";

            segment.AddVariable(frameLocationVar, "frameLocation", "");

            // The declaration line is emitted before the assignment so that the variable exists
            // when it is used.
            segment.Lines.Add(
                "Dim " + frameLocationVar + " As Location");
            // Emitted order: camera, profile, settling time, then each vision process name in
            // double quotes followed by its picture position, then optimum distance and picking
            // surface. All of the links must be non-null because their Name is read directly.
            segment.Lines.Add(
                frameLocationVar
                + " = Vision_LocateFrame(" + cameraNumber
                + ", " + profile.Name
                + ", " + settlingTime
                + ", \"" + originVisionProcess.Name + "\""
                + ", " + originPicturePositionLocation.Name
                + ", \"" + xVisionProcess.Name + "\""
                + ", " + xPicturePositionLocation.Name
                + ", \"" + yVisionProcess.Name + "\""
                + ", " + yPicturePositionLocation.Name
                + ", " + optimumDistanceToTarget
                + ", " + pickingSurfaceLocation.Name
                + ")");

            // With frame F the line is F.Loc.XYZ(@FRAME_LOCATION@.X, @FRAME_LOCATION@.Y, and so on
            // up to @FRAME_LOCATION@.Roll), so all six components of the located position reach
            // the frame.
            segment.Lines.Add(
                frame.Name
                + ".Loc.XYZ(" + frameLocationVar
                + ".X, " + frameLocationVar
                + ".Y, " + frameLocationVar
                + ".Z, " + frameLocationVar
                + ".Yaw, " + frameLocationVar
                + ".Pitch, " + frameLocationVar
                + ".Roll)"
            );
        }
    }
}
