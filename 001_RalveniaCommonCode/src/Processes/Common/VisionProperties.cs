using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Vision properties class used by the ApplicationSampleProjectGenerator
    /// </summary>
    public class VisionProperties : ApplicationSamplePropertyBase
    {
        /// <summary>
        /// PicturePosition has no default and stays null until recorded, so a new instance is never
        /// configured until a position is set.
        /// </summary>
        private string picturePositionName;
        private string pictureProfileName;
        private GplTransform picturePosition;
        private int cameraNumber;
        private int settlingTime;
        private int brightness;
        private int exposure;
        private int gain;
        private int contrast;
        private int autoSettingsGainThreshold;
        private int autoSettingsContrastThreshold;

        /// <summary>
        /// Returns the PC link name used to save the picture localization
        /// </summary>
        public string PicturePositionName
        {
            get => picturePositionName;
            set
            {
                // Names go through UpdateName rather than UpdateValue, and IsConfigured depends on
                // this name, so listeners are told to re-evaluate it whenever the name changes.
                if (UpdateName(value, ref picturePositionName, nameof(PicturePositionName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the picture position used to jog the robot at the starting place of the process
        /// </summary>
        public GplTransform PicturePosition
        {
            get => picturePosition;
            set
            {
                if (UpdateValue(value, ref picturePosition, nameof(PicturePosition)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns the PC calibration link name saved in the PC used during the vision process
        /// </summary>
        public string PictureProfileName
        {
            get => pictureProfileName;
            set
            {
                // IsConfigured in this class does not read the profile name, but a derived class
                // can override IsConfigured, so the notification is still raised here.
                if (UpdateName(value, ref pictureProfileName, nameof(PictureProfileName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the camera number used during the process
        /// </summary>
        public int CameraNumber
        {
            get => cameraNumber;
            set => UpdateValue(value, ref cameraNumber, nameof(CameraNumber));
        }

        /// <summary>
        /// Returns or sets the settling time valid for the vision process
        /// </summary>
        public int SettlingTime
        {
            get => settlingTime;
            set => UpdateValue(value, ref settlingTime, nameof(SettlingTime));
        }

        /// <summary>
        /// Returns or sets the brightness setting value used during the vision process
        /// </summary>
        public int Brightness
        {
            get => brightness;
            set => UpdateValue(value, ref brightness, nameof(Brightness));
        }

        /// <summary>
        /// Returns or sets the exposure setting value used during the vision process
        /// </summary>
        public int Exposure
        {
            get => exposure;
            set => UpdateValue(value, ref exposure, nameof(Exposure));
        }

        /// <summary>
        /// Returns or sets the gain setting value used during the vision process
        /// </summary>
        public int Gain
        {
            get => gain;
            set => UpdateValue(value, ref gain, nameof(Gain));
        }

        /// <summary>
        /// Returns or sets the contrast setting value used during the vision process
        /// </summary>
        public int Contrast
        {
            get => contrast;
            set => UpdateValue(value, ref contrast, nameof(Contrast));
        }

        /// <summary>
        /// Returns the gain threshold used by the automatic settings
        /// </summary>
        public int AutoSettingsGainThreshold
        {
            get => autoSettingsGainThreshold;
            set => UpdateValue(value, ref autoSettingsGainThreshold, nameof(AutoSettingsGainThreshold));
        }

        /// <summary>
        /// Returns the contrast threshold used by the automatic settings
        /// </summary>
        public int AutoSettingsContrastThreshold
        {
            get => autoSettingsContrastThreshold;
            set => UpdateValue(value, ref autoSettingsContrastThreshold, nameof(AutoSettingsContrastThreshold));
        }

        /// <summary>
        /// Returns if the vision properties are correctly configured
        /// </summary>
        public virtual bool IsConfigured => PicturePosition != null && !string.IsNullOrEmpty(PicturePositionName);

        /// <summary>
        /// VisionProperties constructor
        /// </summary>
        /// <param name="gplNameService">Gpl name service</param>
        /// <param name="prefixName">Prefix name</param>
        public VisionProperties(IGplNameService gplNameService, string prefixName) : base(gplNameService)
        {
            // Every name is built from the prefix, so two instances with different prefixes get
            // distinct names, for example prefix "cam" gives "cam_pictureLocation" and
            // "cam_pictureProfile".
            picturePositionName = prefixName + "_pictureLocation";
            pictureProfileName = prefixName + "_pictureProfile";
            // Camera and image settings start at fixed values and settle for 1000 before use;
            // callers may overwrite any of them.
            cameraNumber = 1;
            brightness = 8;
            exposure = 4;
            contrast = 6;
            gain = 1;
            settlingTime = 1000;

            // Unlike the fields above, the thresholds are assigned through their setters, so they
            // go through UpdateValue and can raise notifications during construction.
            AutoSettingsGainThreshold = 120;
            AutoSettingsContrastThreshold = 140;
        }
    }
}
