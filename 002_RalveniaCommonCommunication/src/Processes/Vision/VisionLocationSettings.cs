using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Managers.Projects.Variables;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    /// <summary>
    /// Settings to locate a target with a camera
    /// </summary>
    public class VisionLocationSettings : VisionSettings
    {
        /// <summary>
        /// Every value here is stored per camera, because GetSetting and SetSetting append the
        /// camera number to the key, so Camera must be set before Load or Save.
        /// </summary>
        private bool useStereoCalibration;
        private FiducialMode fiducialMode;
        private DualStereoOrientation dualStereoOrientation;
        private int aruco1Number;
        private int aruco2Number;
        private double distanceBetweenArucos;
        private bool calculateOptimalDistanceToTarget;
        private double optimalDistanceToTarget;
        private double optimumWindowScaleFactor;
        private double fixedZHeight;
        private LocationData workSurface;
        private int wristAxis;

        /// <summary>
        /// Stereo calibration or robot calibration?
        /// </summary>
        public bool UseStereoCalibration
        {
            get { return this.useStereoCalibration; }
            // Only a real change raises the extra notification, so bindings to
            // UseFixedZCalibration refresh together with this flag.
            set { if(UpdateValue(value, ref this.useStereoCalibration)) OnPropertyChanged("UseFixedZCalibration"); }
        }

        /// <summary>
        /// Fixed Z calibration or 2D?
        /// </summary>
        public bool UseFixedZCalibration
        {
            // This has no field of its own. It is the inverse of UseStereoCalibration, so the two
            // can never disagree.
            get { return !this.UseStereoCalibration; }
            set { this.UseStereoCalibration = !value; }
        }

        /// <summary>
        /// Fiducial Mode
        /// </summary>
        public FiducialMode FiducialMode
        {
            get { return this.fiducialMode; }
            // IsDualFiducialMode and IsStereoFixedZMode come from this value, so they are notified
            // here when it changes.
            set { if(UpdateValue(value, ref this.fiducialMode)) { OnPropertyChanged("IsDualFiducialMode"); OnPropertyChanged("IsStereoFixedZMode"); } }
        }

        public DualStereoOrientation DualStereoOrientation
        {
            get { return this.dualStereoOrientation; }
            set { UpdateValue(value, ref this.dualStereoOrientation); }
        }

        /// <summary>
        /// Is the fiducial mode single or double?
        /// </summary>
        public bool IsDualFiducialMode
        {
            // Both double modes count as dual, with or without fixed Z.
            get { return this.FiducialMode == FiducialMode.Double || this.FiducialMode == FiducialMode.Double_FixedZ; }
        }

        /// <summary>
        /// Is the locate mode using fixed z height?
        /// </summary>
        public bool IsStereoFixedZMode
        {
            // Single_FixedZ and Double_FixedZ both use the fixed Z height, whatever the marker
            // count.
            get { return this.FiducialMode == FiducialMode.Single_FixedZ || this.FiducialMode == FiducialMode.Double_FixedZ; }
        }

        /// <summary>
        /// First aruco number if there is more than one
        /// </summary>
        public int Aruco1Number
        {
            get { return this.aruco1Number; }
            set { UpdateValue(value, ref this.aruco1Number); }
        }

        /// <summary>
        /// Second aruco number if there is more than one
        /// </summary>
        public int Aruco2Number
        {
            get { return this.aruco2Number; }
            set { UpdateValue(value, ref this.aruco2Number); }
        }

        /// <summary>
        /// The distance between the two arucos
        /// </summary>
        public double DistanceBetweenArucos
        {
            get { return this.distanceBetweenArucos; }
            set { UpdateValue(value, ref this.distanceBetweenArucos); }
        }

        /// <summary>
        /// Should the system automatically calculate the ideal distance to the target
        /// </summary>
        public bool CalculateOptimalDistanceToTarget
        {
            get { return this.calculateOptimalDistanceToTarget; }
            // SpecifyOptimalDistanceToTarget is the inverse of this flag, so it is notified here
            // as well.
            set { if (UpdateValue(value, ref this.calculateOptimalDistanceToTarget)) OnPropertyChanged("SpecifyOptimalDistanceToTarget"); }
        }

        /// <summary>
        /// Should the ideal distance to the target be specified manually
        /// </summary>
        public bool SpecifyOptimalDistanceToTarget
        {
            get { return !this.CalculateOptimalDistanceToTarget; }
        }

        /// <summary>
        /// The ideal distance to the target that we can set manually to override the default calculated one
        /// </summary>
        public double OptimalDistanceToTarget
        {
            get { return this.optimalDistanceToTarget; }
            set { UpdateValue(value, ref this.optimalDistanceToTarget); }
        }

        /// <summary>
        /// The scale factor for the optimum size window for the target view
        /// </summary>
        public double OptimumWindowScaleFactor
        {
            get { return this.optimumWindowScaleFactor; }
            set { UpdateValue(value, ref this.optimumWindowScaleFactor); }
        }

        /// <summary>
        /// The fixed z height if using a single camera
        /// </summary>
        public double FixedZHeight
        {
            get { return this.fixedZHeight; }
            set { UpdateValue(value, ref this.fixedZHeight); }
        }

        /// <summary>
        /// The work surface if using a single camera
        /// </summary>
        public LocationData WorkSurfaceLocation
        {
            get { return this.workSurface; }
            set { UpdateValue(value, ref this.workSurface); }
        }

        /// <summary>
        /// The index of the wrist axis
        /// </summary>
        public int WristAxis
        {
            get { return this.wristAxis; }
            set { UpdateValue(value, ref this.wristAxis); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionLocationSettings" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public VisionLocationSettings(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            // These defaults match the defaults passed to GetSetting in Load, so a fresh instance
            // and one loaded with no stored keys agree.
            this.aruco1Number = 1;
            this.aruco2Number = 2;
            this.distanceBetweenArucos = 63.0;
            this.calculateOptimalDistanceToTarget = true;
            this.optimalDistanceToTarget = 150.0;
            this.optimumWindowScaleFactor = 1.0;
            this.fiducialMode = FiducialMode.Double;
            this.dualStereoOrientation = DualStereoOrientation.Horizontal;
            this.wristAxis = 4;
        }

        public override void Load(ISettingsService settingsService)
        {
            // The base loads first. The base Load reads JointMaskToFree through the camera-keyed
            // GetSetting.
            base.Load(settingsService);
            // This goes through the property rather than the field, so bound views are told about
            // both calibration flags after a load.
            this.UseStereoCalibration = GetSetting(settingsService, "UseStereoCalibration", true);
            // The remaining values are written straight to the fields, so no change notifications
            // are raised for them during Load.
            this.fiducialMode = GetSetting(settingsService, "FiducialMode", FiducialMode.Double);
            this.dualStereoOrientation = GetSetting(settingsService, "DualStereoOrientation", DualStereoOrientation.Horizontal);
            this.aruco1Number = GetSetting(settingsService, "Aruco1Number", 1);
            this.aruco2Number = GetSetting(settingsService, "Aruco2Number", 2);
            this.distanceBetweenArucos = GetSetting(settingsService, "DistanceBetweenArucos", 63.0);
            this.calculateOptimalDistanceToTarget = GetSetting(settingsService, "CalculateOptimalDistanceToTarget", true);
            this.optimalDistanceToTarget = GetSetting(settingsService, "OptimalDistanceToTarget", 150.0);
            this.optimumWindowScaleFactor = GetSetting(settingsService, "OptimumWindowScaleFactor", 1.0);
            // FixedZHeight and WorkSurfaceLocation are neither loaded nor saved here, so after a
            // reload they keep their current values.
            this.wristAxis = GetSetting(settingsService, "WristAxis", 4);
        }

        public override void Save(ISettingsService settingsService)
        {
            // The keys must match the names used in Load exactly, or a saved value will read back
            // as its default.
            SetSetting(settingsService, "UseStereoCalibration", this.UseStereoCalibration);
            SetSetting(settingsService, "FiducialMode", this.FiducialMode);
            SetSetting(settingsService, "DualStereoOrientation", this.DualStereoOrientation);
            SetSetting(settingsService, "Aruco1Number", this.Aruco1Number);
            SetSetting(settingsService, "Aruco2Number", this.Aruco2Number);
            SetSetting(settingsService, "DistanceBetweenArucos", this.DistanceBetweenArucos);
            SetSetting(settingsService, "CalculateOptimalDistanceToTarget", this.CalculateOptimalDistanceToTarget);
            SetSetting(settingsService, "OptimalDistanceToTarget", this.OptimalDistanceToTarget);
            SetSetting(settingsService, "OptimumWindowScaleFactor", this.OptimumWindowScaleFactor);
            SetSetting(settingsService, "WristAxis", this.WristAxis);
            base.Save(settingsService);
        }
    }
}
