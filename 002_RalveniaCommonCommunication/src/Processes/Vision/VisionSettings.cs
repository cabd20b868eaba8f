using System.Linq;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    /// <summary>
    /// Base settings for locate a target with a camera
    /// </summary>
    public class VisionSettings : ProcessSettings
    {
        /// <summary>
        /// RobotNumber sets its field directly and raises no change notification, unlike the other
        /// properties.
        /// </summary>
        private int robotNumber;
        private string controllerAddress;
        private RemoteCamera camera;
        private string visionProject;
        private VisionToolInstance visionTool;
        private VisionToolInstance acquisitionTool;
        private VisionProcess visionProcess;
        private GplLocation picturePosition;
        private GplTransform picturePositionWithTool;
        private int jointMaskToFree;
        private int autoSettingsGainThreshold;
        private int autoSettingsContrastThreshold;

        /// <summary>
        /// The robot number the camera is affiliated with
        /// </summary>
        public int RobotNumber
        {
            get { return this.robotNumber; }
            set { this.robotNumber = value; }
        }

        /// <summary>
        /// Sets the IP address of the remote robot controller to which this camera is connected.
        /// </summary>
        public string ControllerAddress
        {
            get { return this.controllerAddress; }
            set { UpdateValue(value, ref this.controllerAddress); }
        }

        /// <summary>
        /// The camera
        /// </summary>
        public RemoteCamera Camera
        {
            get { return this.camera; }
            set { UpdateValue(value, ref this.camera); }
        }

        /// <summary>
        /// The name of the vision project
        /// </summary>
        public string VisionProject
        {
            get { return this.visionProject; }
            set { UpdateValue(value, ref this.visionProject); }
        }

        /// <summary>
        /// The vision process
        /// </summary>
        public VisionProcess VisionProcess
        {
            get { return this.visionProcess; }
            set
            {
                if(UpdateValue(value, ref this.visionProcess))
                {
                    // Figure out the acquisition tool.
                    AcquisitionTool = VisionProcess?.VisionTools.Select(vt => vt.VisionTool).FirstOrDefault(t => t.TypeName.ToLower() == "acquire");
                }
            }
        }

        /// <summary>
        /// The vision tool
        /// </summary>
        public VisionToolInstance VisionTool
        {
            get { return this.visionTool; }
            set { UpdateValue(value, ref this.visionTool); }
        }

        /// <summary>
        /// The acquisition tool
        /// </summary>
        public VisionToolInstance AcquisitionTool
        {
            get { return this.acquisitionTool; }
            // This can only be set from this class or a derived class. It is normally derived from
            // VisionProcess, not chosen.
            protected set { UpdateValue(value, ref this.acquisitionTool); }
        }

        /// <summary>
        /// The location from which the robot should be when the picture is taken
        /// </summary>
        public GplLocation PicturePosition
        {
            get { return this.picturePosition; }
            set { UpdateValue(value, ref this.picturePosition); }
        }

        /// <summary>
        /// The picture position with tool data merged into it
        /// </summary>
        public GplTransform PicturePositionWithTool
        {
            get { return this.picturePositionWithTool; }
            set { UpdateValue(value, ref this.picturePositionWithTool); }
        }

        /// <summary>
        /// A bit field with one bit per joint: bit 0 is joint 1 and bit 5 is joint 6. The load
        /// default is 63, which is all six bits set.
        /// </summary>
        public int JointMaskToFree
        {
            get { return this.jointMaskToFree; }
            set { if(UpdateValue(value, ref this.jointMaskToFree))
                {
                    // The FreeJointN properties all read this mask, so every one of them is
                    // notified whenever the mask changes.
                    OnPropertyChanged("FreeJoint1");
                    OnPropertyChanged("FreeJoint2");
                    OnPropertyChanged("FreeJoint3");
                    OnPropertyChanged("FreeJoint4");
                    OnPropertyChanged("FreeJoint5");
                    OnPropertyChanged("FreeJoint6");
                }
            }
        }
        
        public bool FreeJoint1
        {
            // Joint numbers start at 1 here. Joint 1 tests mask value 1, and joint 4 tests mask
            // value 8.
            get { return IsBitSet(this.JointMaskToFree, 1); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 1); }
        }

        public bool FreeJoint2
        {
            get { return IsBitSet(this.JointMaskToFree, 2); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 2); }
        }

        public bool FreeJoint3
        {
            get { return IsBitSet(this.JointMaskToFree, 3); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 3); }
        }

        public bool FreeJoint4
        {
            get { return IsBitSet(this.JointMaskToFree, 4); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 4); }
        }

        public bool FreeJoint5
        {
            get { return IsBitSet(this.JointMaskToFree, 5); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 5); }
        }

        public bool FreeJoint6
        {
            get { return IsBitSet(this.JointMaskToFree, 6); }
            set { this.JointMaskToFree = ChangeBitStatus(value, this.JointMaskToFree, 6); }
        }

        public int AutoSettingsGainThreshold
        {
            get { return this.autoSettingsGainThreshold; }
            set { UpdateValue(value, ref this.autoSettingsGainThreshold); }
        }

        public int AutoSettingsContrastThreshold
        {
            get { return this.autoSettingsContrastThreshold; }
            set { UpdateValue(value, ref this.autoSettingsContrastThreshold); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionSettings" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public VisionSettings(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            this.picturePosition = new GplLocation();
            this.picturePositionWithTool = new GplTransform();
            this.robotNumber = 1;
            // These thresholds go through the properties and not the fields, so they use
            // UpdateValue even during construction.
            this.AutoSettingsGainThreshold = 120;
            this.AutoSettingsContrastThreshold = 140;
        }

        /// <summary>
        /// Loads the settings from the specified settings service. This will look for settings that have the camera number in the name.
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        public override void Load(ISettingsService settingsService)
        {
            // The field is set before base.Load, and with no notifications, so the joint
            // checkboxes are not told about a loaded mask.
            this.jointMaskToFree = GetSetting(settingsService, "JointMaskToFree", 63);
            base.Load(settingsService);
        }

        /// <summary>
        /// Saves the settings to the specified settings service. This will store settings that have the camera number in the name.
        /// </summary>
        /// <param name="settingsService">The settings service.</param>
        public override void Save(ISettingsService settingsService)
        {
            SetSetting(settingsService, "JointMaskToFree", this.jointMaskToFree);
            base.Save(settingsService);
        }

        protected T GetSetting<T>(ISettingsService settingsService, string settingName, T defaultValue)
        {
            // The key is the setting name plus "_Camera_" plus the camera number. For example,
            // "WristAxis" for camera 2 becomes "WristAxis_Camera_2". Camera must not be null.
            var cameraSettingName = settingName + "_Camera_" + StringUtils.ToString(this.Camera.CameraNumber);
            return settingsService.GetSetting(cameraSettingName, defaultValue);
        }

        protected void SetSetting<T>(ISettingsService settingsService, string settingName, T value)
        {
            var cameraSettingName = settingName + "_Camera_" + StringUtils.ToString(this.Camera.CameraNumber);
            settingsService.UpdateSetting(cameraSettingName, value);
        }
        
        private static int ChangeBitStatus(bool on, int value, int bit)
        {
            // This helper changes only the requested bit. Adding or subtracting runs only when the
            // bit's state must change, so it never carries into the next bit.
            int mask = 1 << (bit - 1);
            int newValue = value;

            // Not in the current value
            if(on && !IsBitSet(value, bit))
            {
                newValue += mask;
            }

            // In the current value and should be removed
            if(!on && IsBitSet(value, bit))
            {
                newValue -= mask;
            }

            return newValue;
        }

        private static bool IsBitSet(int value, int bit)
        {
            int mask = 1 << (bit - 1);
            // This compares against the mask, so it works for any single bit from 1 to 31.
            return (value & mask) == mask;
        }
    }
}
