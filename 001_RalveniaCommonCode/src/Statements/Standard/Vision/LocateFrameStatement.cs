/*
 * Defines the locate frame vision statement: its identifier, translated name, description and
 * vision category, and twelve required inputs. The inputs cover the camera number, profile, three
 * pairs of vision process and picture position, a picking surface location, optimum distance,
 * settling time and the frame to set. The statement shows the target frame's name as its argument
 * text and lists the embedded and shared resources that the generated code depends on.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    public class LocateFrameStatement : Definition.StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_LocateFrame";

        /// <summary>
        /// These strings are the keys that LocateFrameGenerator passes to the instance's getters.
        /// Referring to the constants on both sides keeps the keys identical.
        /// </summary>
        public const string Argument_CameraNumber = "CameraNumber";
        public const string Argument_Profile = "Profile";
        public const string Argument_OriginVisionProcess = "OriginVisionProcess";
        public const string Argument_OriginPicturePosition = "OriginPicturePositon";
        public const string Argument_XVisionProcess = "XVisionProcess";
        public const string Argument_XPicturePosition = "XPicturePositon";
        public const string Argument_YVisionProcess = "YVisionProcess";
        public const string Argument_YPicturePosition = "YPicturePositon";
        public const string Argument_PickingSurfaceLocation = "PickingSurfaceLocation";
        public const string Argument_OptimumDistanceToTarget = "OptimumDistanceToTarget";
        public const string Argument_SettlingTime = "SettlingTime";
        public const string Argument_Frame = "Frame";

        public LocateFrameStatement(
            ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_LocateFrameStatement_DisplayName", "Code_LocateFrameStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Vision");

            // Camera number, optimum distance and settling time are plain ints, and the generator
            // reads them as value text rather than as links.
            AddInputArgument<int>(Argument_CameraNumber, "Code_LocateFrameStatement_Argument_CameraNumber", true);
            AddInputArgument<GplProfileLink>(Argument_Profile, "Code_LocateFrameStatement_Argument_Profile", true);

            // Each vision process is paired with the location the picture is taken from, and the
            // generator emits them in these same pairs.
            AddInputArgument<VisionProcessLink>(Argument_OriginVisionProcess, "Code_LocateFrameStatement_Argument_OriginVisionProcess", true);
            AddInputArgument<GplLocationLink>(Argument_OriginPicturePosition, "Code_LocateFrameStatement_Argument_OriginPicturePosition", true);

            AddInputArgument<VisionProcessLink>(Argument_XVisionProcess, "Code_LocateFrameStatement_Argument_XVisionProcess", true);
            AddInputArgument<GplLocationLink>(Argument_XPicturePosition, "Code_LocateFrameStatement_Argument_XPicturePosition", true);

            AddInputArgument<VisionProcessLink>(Argument_YVisionProcess, "Code_LocateFrameStatement_Argument_YVisionProcess", true);
            AddInputArgument<GplLocationLink>(Argument_YPicturePosition, "Code_LocateFrameStatement_Argument_YPicturePosition", true);

            AddInputArgument<GplLocationLink>(Argument_PickingSurfaceLocation, "Code_LocateFrameStatement_Argument_PickingSurfaceLocation", true);

            AddInputArgument<int>(Argument_OptimumDistanceToTarget, "Code_LocateFrameStatement_Argument_OptimumDistanceToTarget", true);
            AddInputArgument<int>(Argument_SettlingTime, "Code_LocateFrameStatement_Argument_SettlingTime", true);

            // The frame is the only argument that the generated code writes to; every other
            // argument is only read.
            AddInputArgument<GplFrameLink>(Argument_Frame, "Code_LocateFrameStatement_Argument_Frame", true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            GplFrameLink frame = instance.GetInputArgument<GplFrameLink>(Argument_Frame);
            // Falls back to a translated placeholder when no frame is set, and the result is then
            // inserted into a translated format string.
            string value = frame?.Name ?? Translate("Code_LocateFrameStatement_UndefinedFrame");
            return string.Format(
                Translate("Code_LocateFrameStatement_GetFrame"),
                value);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Eight resource identifiers. They include MoveResource from the Motion resources
            // namespace, which is why that namespace is imported here.
            return new Guid[]
            {
                Resources.PvVisionResource.ResourceIdentifier,
                Resources.PvSourceResource.ResourceIdentifier,
                Resources.LocateFrameResource.ResourceIdentifier,
                MoveResource.ResourceIdentifier,
                Resources.StereoVisionResource.ResourceIdentifier,
                Resources.StereoCalibrationSourceResource.ResourceIdentifier,
                Resources.StereoLocatorSourceResource.ResourceIdentifier,
                Resources.VisionUtilityFunctionsSourceResource.ResourceIdentifier
            };
        }
    }
}
