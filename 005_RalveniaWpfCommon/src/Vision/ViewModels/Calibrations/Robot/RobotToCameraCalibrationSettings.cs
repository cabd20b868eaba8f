using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot
{
    /// <summary>
    /// Per-camera calibration settings; persisted values are keyed by camera number, so Camera must
    /// be set before Initialize or Record runs.
    /// </summary>
    internal class RobotToCameraCalibrationSettings : ViewModelBase
    {
        private readonly ISettingsService settingsService;
        private readonly int robotNumber;
        private string visionProject;
        private VisionToolInstance visionTool;
        private VisionProcess visionProcess;
        private double targetSize;
        private bool allowRotation;
        private GplLocation picturePosition;
        private GplLocation currentTaughtRobotPosition;
        private GplLocation currentTaughtVisionPosition;
        private PvCalibrationTypes calibrationType;
        private int robotLinkNumber;
        private int jointMaskToFree;

        /// <summary>
        /// Gets the robot number.
        /// </summary>
        public int RobotNumber
        {
            get
            {
                return this.robotNumber;
            }
        }

        public PvCalibrationTypes CalibrationType { get => calibrationType; set => calibrationType = value; }

        public int RobotLinkNumber { get => robotLinkNumber; set => robotLinkNumber = value; }

        /// <summary>
        /// Gets or sets the camera.
        /// </summary>
        public RemoteCamera Camera { get; set; }

        /// <summary>
        /// Gets or sets the vision project.
        /// </summary>
        public string VisionProject
        {
            get => this.visionProject;
            set => this.UpdateValue(value, ref this.visionProject);
        }

        /// <summary>
        /// Gets or sets the vision process.
        /// </summary>
        public VisionProcess VisionProcess
        {
            get => this.visionProcess;
            set => this.UpdateValue(value, ref this.visionProcess);
        }

        /// <summary>
        /// Gets or sets the vision tool.
        /// </summary>
        public VisionToolInstance VisionTool
        {
            get => this.visionTool;
            set => this.UpdateValue(value, ref this.visionTool);
        }

        /// <summary>
        /// Gets or sets the size of the target.
        /// </summary>
        public double TargetSize
        {
            get => this.targetSize;
            set => this.UpdateValue(value, ref this.targetSize);
        }

        /// <summary>
        /// Bit n-1 frees joint n (bit 0 is joint 1); the default 63 sets bits 0 to 5, freeing all
        /// six joints.
        /// </summary>
        public int JointMaskToFree
        {
            get
            {
                return this.jointMaskToFree;
            }
            set
            {
                // Each FreeJointN flag reads this mask, so all six are raised whenever the mask
                // changes.
                if (this.UpdateValue(value, ref this.jointMaskToFree))
                {
                    this.OnPropertyChanged(nameof(FreeJoint1));
                    this.OnPropertyChanged(nameof(FreeJoint2));
                    this.OnPropertyChanged(nameof(FreeJoint3));
                    this.OnPropertyChanged(nameof(FreeJoint4));
                    this.OnPropertyChanged(nameof(FreeJoint5));
                    this.OnPropertyChanged(nameof(FreeJoint6));
                }
            }
        }

        public bool FreeJoint1
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 1);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 1);
            }
        }

        public bool FreeJoint2
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 2);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 2);
            }
        }

        public bool FreeJoint3
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 3);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 3);
            }
        }

        public bool FreeJoint4
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 4);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 4);
            }
        }

        public bool FreeJoint5
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 5);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 5);
            }
        }

        public bool FreeJoint6
        {
            get
            {
                return IsBitSet(this.JointMaskToFree, 6);
            }
            set
            {
                this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 6);
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether rotation should be enabled.
        /// </summary>
        public bool AllowRotation
        {
            get => this.allowRotation;
            set => this.UpdateValue(value, ref this.allowRotation);
        }

        /// <summary>
        /// Gets the location the robot should be moved to in order to perform the calibration.
        /// </summary>
        public GplLocation PicturePosition
        {
            get => this.picturePosition;
            set => this.UpdateValue(value, ref this.picturePosition);
        }

        public GplLocation CurrentTaughtRobotPosition
        {
            get => this.currentTaughtRobotPosition;
            set => this.UpdateValue(value, ref this.currentTaughtRobotPosition);
        }

        public GplLocation CurrentTaughtVisionPosition
        {
            get => this.currentTaughtVisionPosition;
            set => this.UpdateValue(value, ref this.currentTaughtVisionPosition);
        }

        /// <summary>
        /// Initializes when the <see cref="RobotToCameraCalibrationSettings"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="settingsService">The settings service.</param>
        public RobotToCameraCalibrationSettings(ILanguageService languageService, ILogService logService, ISettingsService settingsService)
            : base(languageService, logService)
        {
            // Setting up local variables
            this.settingsService = settingsService;
            // Always robot 1; no setter exists.
            this.robotNumber = 1;
            this.picturePosition = new GplLocation();
        }

        /// <summary>
        /// Load by pulling from the setting service.
        /// </summary>
        public virtual void Initialize()
        {
            // Initializing all setting data
            this.jointMaskToFree = this.GetSetting<int>("JointMaskToFree", 63);
            // The default 40 is also used by the calibration to place offset points and set the
            // target radius to 20.
            this.targetSize = this.GetSetting<double>("TargetSize", 40);
            this.allowRotation = this.GetSetting<bool>("AllowRotation", true);
        }

        /// <summary>
        /// Records the this instance.
        /// </summary>
        public virtual void Record()
        {
            this.SetSetting("JointMaskToFree", this.jointMaskToFree);
            this.SetSetting("TargetSize", this.targetSize);
            this.SetSetting("AllowRotation", this.allowRotation);
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="defaultValue">The default value.</param>
        protected T GetSetting<T>(string settingName, T defaultValue)
        {
            // The key becomes, for example, "TargetSize_Camera_2" for camera 2, keeping each
            // camera's values apart; a null Camera throws here.
            var sSettingName = settingName + "_Camera_" + StringUtils.ToString(this.Camera.CameraNumber);
            return this.settingsService.GetSetting(sSettingName, defaultValue);
        }

        /// <summary>
        /// Sets the setting.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">The value.</param>
        protected void SetSetting<T>(string settingName, T value)
        {
            var sSettingName = settingName + "_Camera_" + StringUtils.ToString(this.Camera.CameraNumber);
            this.settingsService.UpdateSetting(sSettingName, value);
        }

        /// <summary>
        /// Changes a bit status in the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="bit">The bit.</param>
        /// <returns>The updated value.</returns>
        private static int ChangeBitStatus(bool on, int value, int bit)
        {
            // For bit 3 the mask is 1 << 2 = 4.
            var iMask = 1 << (bit - 1);
            var iUpdated = value;
            // Adding or subtracting only after checking the bit state keeps repeated sets
            // idempotent; an unconditional add would carry into the next bit.
            if (on && !IsBitSet(value, bit))
            {
                iUpdated += iMask;
            }

            if (!on && IsBitSet(value, bit))
            {
                iUpdated -= iMask;
            }

            return iUpdated;
        }

        /// <summary>
        /// Determines whether the specified bit is set.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="bit">The bit.</param>
        /// <returns>Flag indicating whether the specified bit is set.</returns>
        private static bool IsBitSet(int value, int bit)
        {
            var iMask = 1 << (bit - 1);
            // Bit numbers count from 1, so bit 1 tests value & 1.
            return (value & iMask) == iMask;
        }
    }
}
