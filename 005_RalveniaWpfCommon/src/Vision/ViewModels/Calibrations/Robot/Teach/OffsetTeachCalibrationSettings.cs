/*
 * Holds the options for a robot offset teach calibration as bindable properties, each backed by a
 * field and written through UpdateValue. IsTest, UseAreaCalibration and StopTesting are inverted
 * views of a stored boolean, so each choice of a radio-button pair can bind to its own true value.
 * The constructor puts in starting values, Initialize replaces eleven of them with stored
 * settings, and Record writes the same eleven back. The three transforms, ContinueTesting and
 * IsVisionTargetPositionDefined are neither read nor written there, so they keep whatever the
 * constructor or a caller gave them.
 */
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach
{
    /// <summary>
    /// Settings for doing a teach calibration.
    /// </summary>
    internal class OffsetTeachCalibrationSettings : RobotToCameraCalibrationSettings
    {
        bool isTeach;
        public bool IsTeach { get { return isTeach; } set { UpdateValue(value, ref isTeach); } }
        // For binding ... a RadioButton does not have a IsChecked=False radio button, which can be specified in XAML.
        // Instead, IsCheck true means IsTeach==true stored value, and IsChecked=false means IsTeach==false stored value.
        public bool IsTest { get { return !IsTeach; } set { IsTeach = !value; OnPropertyChanged(nameof(IsTest)); } }

        bool useJ5Gripper;
        public bool UseJ5Gripper { get { return useJ5Gripper; } set { UpdateValue(value, ref useJ5Gripper); } }

        double j5OpenPosition;
        public double J5OpenPosition { get { return j5OpenPosition; } set { UpdateValue(value, ref j5OpenPosition); } }

        // Stereo (two camera) vs Area (one camera)
        bool useStereoCalibration;
        public bool UseStereoCalibration { get { return useStereoCalibration; } set { UpdateValue(value, ref useStereoCalibration); } }
        /// <summary>
        /// Stores the inverse in UseStereoCalibration, which announces its own change, then
        /// announces this property as well; setting this to true stores false for stereo.
        /// </summary>
        public bool UseAreaCalibration { get { return !UseStereoCalibration; } set { UseStereoCalibration = !value; OnPropertyChanged(nameof(UseAreaCalibration)); } }

        FiducialMode fiducialMode;
        /// <summary>
        /// IsDualFiducialMode is computed from the mode, so its change notice is raised here, and
        /// only when UpdateValue returns true for the new mode.
        /// </summary>
        public FiducialMode FiducialMode { get { return fiducialMode; } set { if (UpdateValue(value, ref fiducialMode)) OnPropertyChanged(nameof(IsDualFiducialMode)); } }
        public bool IsDualFiducialMode => FiducialMode == FiducialMode.Dual;

        int aruco1Number;
        public int Aruco1Number { get { return aruco1Number; } set { UpdateValue(value, ref aruco1Number); } }

        int aruco2Number;
        public int Aruco2Number { get { return aruco2Number; } set { UpdateValue(value, ref aruco2Number); } }

        double distanceBetweenArucos;
        public double DistanceBetweenArucos { get { return distanceBetweenArucos; } set { UpdateValue(value, ref distanceBetweenArucos); } }

        double optimalDistanceToTarget;
        public double OptimalDistanceToTarget { get { return optimalDistanceToTarget; } set { UpdateValue(value, ref optimalDistanceToTarget); } }

        bool isVisionTargetPositionDefined;
        public bool IsVisionTargetPositionDefined { get { return isVisionTargetPositionDefined; } set { UpdateValue(value, ref isVisionTargetPositionDefined); } }
        GplTransform visionTargetPosition;
        /// <summary>
        /// A successful update also marks the target position as defined; nothing in this class
        /// sets IsVisionTargetPositionDefined back to false.
        /// </summary>
        public GplTransform VisionTargetPosition { get { return visionTargetPosition; } set { if (UpdateValue(value, ref visionTargetPosition)) IsVisionTargetPositionDefined = true; } }

        GplTransform pickPosition;
        public GplTransform PickPosition { get { return pickPosition; } set { UpdateValue(value, ref pickPosition); } }

        GplTransform offset;
        public GplTransform Offset { get { return offset; } set { UpdateValue(value, ref offset); } }

        bool continueTesting;
        public bool ContinueTesting { get { return continueTesting; } set { UpdateValue(value, ref continueTesting); } }
        /// <summary>
        /// Same inverse pattern as IsTest: setting StopTesting to true stores false in
        /// ContinueTesting, then announces StopTesting.
        /// </summary>
        public bool StopTesting { get { return !ContinueTesting; } set { ContinueTesting = !value; OnPropertyChanged(nameof(StopTesting)); } }

        double approachHeight;
        public double ApproachHeight { get { return approachHeight; } set { UpdateValue(value, ref approachHeight); } }

        bool toolZApproach;
        public bool ToolZApproach { get { return toolZApproach; } set { UpdateValue(value, ref toolZApproach); } }

        // Constructor:

        public OffsetTeachCalibrationSettings(ILanguageService languageService, ILogService logService, ISettingsService settingsService) : base(languageService, logService, settingsService)
        {
            // Fields are set directly, so no change notices are raised while the object is built.
            // useStereoCalibration is not set here and keeps the bool default false until
            // Initialize reads it with a fallback of true.
            isTeach = true;
            useJ5Gripper = true;
            j5OpenPosition = 132;

            // The transforms start as new GplTransform instances so readers never get null; no
            // setting restores them later.
            visionTargetPosition = new GplTransform();
            pickPosition = new GplTransform();
            offset = new GplTransform();

            aruco1Number = 1;
            aruco2Number = 2;
            distanceBetweenArucos = 63;
            optimalDistanceToTarget = 150;
            toolZApproach = false;
            approachHeight = 125;

            fiducialMode = FiducialMode.Dual;
        }

        public override void Initialize()
        {
            // Base settings are loaded before this class reads its own keys.
            base.Initialize();

            // Fields are assigned instead of properties, so the setter side effects, such as the
            // IsDualFiducialMode notice, do not run during loading. The second argument of each
            // call is the fallback handed to GetSetting.
            isTeach = GetSetting("IsTeach", true);
            useJ5Gripper = GetSetting("UseJ5Gripper", true);
            j5OpenPosition = GetSetting("J5OpenPosition", 132.0);
            useStereoCalibration = GetSetting("UseStereoCalibration", true);
            fiducialMode = GetSetting("FiducialMode", FiducialMode.Dual);
            aruco1Number = GetSetting("Aruco1Number", 1);
            aruco2Number = GetSetting("Aruco2Number", 2);
            distanceBetweenArucos = GetSetting("DistanceBetweenArucos", 63.0);
            optimalDistanceToTarget = GetSetting("OptimalDistanceToTarget", 150.0);
            approachHeight = GetSetting("ApproachHeight", 125.0);
            toolZApproach = GetSetting("ToolZApproach", false);
        }

        public override void Record()
        {
            base.Record();

            // Key names match those in Initialize one for one; a key renamed on only one side
            // would leave the stored value unread on the next load.
            SetSetting("IsTeach", IsTeach);
            SetSetting("UseJ5Gripper", UseJ5Gripper);
            SetSetting("J5OpenPosition", j5OpenPosition);
            SetSetting("UseStereoCalibration", UseStereoCalibration);
            SetSetting("FiducialMode", FiducialMode);
            SetSetting("Aruco1Number", Aruco1Number);
            SetSetting("Aruco2Number", Aruco2Number);
            SetSetting("DistanceBetweenArucos", DistanceBetweenArucos);
            SetSetting("OptimalDistanceToTarget", OptimalDistanceToTarget);
            SetSetting("ApproachHeight", ApproachHeight);
            SetSetting("ToolZApproach", ToolZApproach);
        }
    }
}
