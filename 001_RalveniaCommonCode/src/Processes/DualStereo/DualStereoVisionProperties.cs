using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.DualStereo
{
    /// <summary>
    /// DualStereo vision properties class used by the ApplicationSampleProjectGenerator
    /// </summary>
    public class DualStereoVisionProperties : VisionProperties
    {
        /// <summary>
        /// Marker numbers are stored as given, and nothing here stops the two from being equal.
        /// </summary>
        private int aruco1Number;
        private int aruco2Number;

        private FiducialType fiducialType;
        private string visionProcessName;
        private string fiducialToolName;
        private string acquireToolName;
        private DualStereoOrientation dualStereoOrientation;
        private double distanceBetweenArucos;
        private int wristAxis;

        /// <summary>
        /// Returns or sets the first aruco number used for the dual stereo process 
        /// </summary>
        public int Aruco1Number
        {
            get => aruco1Number;
            set => UpdateValue(value, ref aruco1Number, nameof(Aruco1Number));
        }

        /// <summary>
        /// Returns or sets the second aruco number used for the dual stereo process 
        /// </summary>
        public int Aruco2Number
        {
            get => aruco2Number;
            set => UpdateValue(value, ref aruco2Number, nameof(Aruco2Number));
        }

        /// <summary>
        /// Returns or sets the fiducial type used to calculate the robot location during the child apply mode
        /// </summary>
        public FiducialType FiducialType
        {
            get => fiducialType;
            set => UpdateValue(value, ref fiducialType, nameof(FiducialType));
        }

        /// <summary>
        /// Returns the PC link name used to call the process during the vision process
        /// </summary>
        public string VisionProcessName
        {
            get => visionProcessName;
            set
            {
                // Each of the three tool or process names raises an IsConfigured notification
                // because an override of IsConfigured may check them.
                if (UpdateName(value, ref visionProcessName, nameof(VisionProcessName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns the PC link name used to call the fiducial tool set during the vision process
        /// </summary>
        public string FiducialToolName
        {
            get => fiducialToolName;
            set
            {
                if (UpdateName(value, ref fiducialToolName, nameof(FiducialToolName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns the PC link name used to call the acquire tool set during the vision process
        /// </summary>
        public string AcquireToolName
        {
            get => acquireToolName;
            set
            {
                if (UpdateName(value, ref acquireToolName, nameof(AcquireToolName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets if the dual stereo orientation is horizontal or vertical
        /// </summary>
        public DualStereoOrientation DualStereoOrientation
        {
            get => dualStereoOrientation;
            set => UpdateValue(value, ref dualStereoOrientation, nameof(DualStereoOrientation));
        }

        /// <summary>
        /// Returns the distance between the two arucos used during the vision process
        /// </summary>
        public double DistanceBetweenArucos
        {
            get => distanceBetweenArucos;
            set => UpdateValue(value, ref distanceBetweenArucos, nameof(DistanceBetweenArucos));
        }

        /// <summary>
        /// Returns the wrist axis used during the dual stereo vision process
        /// </summary>
        public int WristAxis
        {
            get => wristAxis;
            set => UpdateValue(value, ref wristAxis, nameof(WristAxis));
        }

        /// <summary>
        /// DualStereoVisionProperties constructor
        /// </summary>
        /// <param name="gplNameService">Gpl name service</param>
        /// <param name="prefixName">Prefix name</param>
        public DualStereoVisionProperties(IGplNameService gplNameService, string prefixName) : base(gplNameService, prefixName)
        {
            // The two marker numbers default to 2 and 3, so the two markers are distinct from the
            // start.
            aruco1Number = 2;
            aruco2Number = 3;

            // Default arucos are 250 6X6
            fiducialType = FiducialType.Dict6X6_250;
            // Process, fiducial and acquire names share the prefix with the base class names, for
            // example prefix "ds" gives "ds_process", "ds_fiducial" and "ds_acquire".
            visionProcessName = prefixName + "_process";

            // Fiducial tool and acquire tool
            fiducialToolName = prefixName + "_fiducial";
            acquireToolName = prefixName + "_acquire";

            dualStereoOrientation = DualStereoOrientation.Horizontal;
            // The default spacing of 63.0 between the two markers must match the physical marker
            // layout for the vision process.
            distanceBetweenArucos = 63.0;

            // Wrist axis defaults to 4 with horizontal orientation; both can be changed by the
            // caller.
            wristAxis = 4;
        }
    }
}
