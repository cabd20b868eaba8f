/*
 * Extends the shared vision properties with the names of an object-finder model, its vision and
 * refinement processes, its tools and a fiducial process, plus fiducial and wrist settings.
 * IsConfigured first requires the base check and then needs all eight names it lists to be
 * non-empty. The name setters other than ModelName's raise an extra IsConfigured change when
 * UpdateName returns true. The numeric and fiducial-type setters raise only their own change.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
    public class ObjectFinderVisionProperties : VisionProperties
    {

        #region Properties

        #region ModelName

        /// <summary>
        /// ModelName has a fixed default of "model" rather than one built from the prefix.
        /// </summary>
        private string modelName;

        public string ModelName
        {
            get => modelName;

            set => UpdateName(value, ref modelName, nameof(ModelName));
        }

        #endregion

        #region VisionProcessName

        private string visionProcessName;

        public string VisionProcessName
        {
            get => visionProcessName;

            set
            {
                if (UpdateName(value, ref visionProcessName, nameof(VisionProcessName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region VisionRefinementProcessName

        private string visionRefinementProcessName;

        public string VisionRefinementProcessName
        {
            get => visionRefinementProcessName;

            set
            {
                if (UpdateName(value, ref visionRefinementProcessName, nameof(VisionRefinementProcessName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region ObjectFinderToolName

        private string objectFinderToolName;

        public string ObjectFinderToolName
        {
            get => objectFinderToolName;

            set
            {
                if (UpdateName(value, ref objectFinderToolName, nameof(ObjectFinderToolName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region ObjectFinderRefinementToolName

        private string objectFinderRefinementToolName;

        public string ObjectFinderRefinementToolName
        {
            get => objectFinderRefinementToolName;

            set
            {
                if (UpdateName(value, ref objectFinderRefinementToolName, nameof(ObjectFinderRefinementToolName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region AcquireToolName

        private string acquireToolName;

        public string AcquireToolName
        {
            get => acquireToolName;

            set
            {
                if (UpdateName(value, ref acquireToolName, nameof(AcquireToolName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region FiducialProcessName

        private string fiducialProcessName;

        public string FiducialProcessName
        {
            get => fiducialProcessName;

            set
            {
                if (UpdateName(value, ref fiducialProcessName, nameof(FiducialProcessName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region FiducialToolName

        private string fiducialToolName;

        public string FiducialToolName
        {
            get => fiducialToolName;

            set
            {
                if (UpdateName(value, ref fiducialToolName, nameof(FiducialToolName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region ArucoNumber

        /// <summary>
        /// IsConfigured does not read ArucoNumber, FiducialType or WristAxis.
        /// </summary>
        private int arucoNumber;

        public int ArucoNumber
        {
            get => arucoNumber;

            set => UpdateValue(value, ref arucoNumber, nameof(ArucoNumber));
        }

        #endregion

        #region FiducialType

        private FiducialType fiducialType;

        public FiducialType FiducialType
        {
            get => fiducialType;

            set => UpdateValue(value, ref fiducialType, nameof(FiducialType));
        }

        #endregion

        #region WristAxis

        private int wristAxis;

        public int WristAxis
        {
            get => wristAxis;

            set => UpdateValue(value, ref wristAxis, nameof(WristAxis));
        }

        #endregion

        #region IsConfigured

        /// <summary>
        /// Returns false at once when the base check fails, so the name checks run only when the
        /// base check passes. Otherwise all eight names must be non-empty, and a single empty one,
        /// such as a cleared AcquireToolName, makes the result false.
        /// </summary>
        public override bool IsConfigured
        {
            get
            {
                if (!base.IsConfigured)
                {
                    return false;
                }

                return !string.IsNullOrEmpty(ModelName) && !string.IsNullOrEmpty(VisionProcessName) && !string.IsNullOrEmpty(VisionRefinementProcessName) && !string.IsNullOrEmpty(ObjectFinderToolName) && !string.IsNullOrEmpty(ObjectFinderRefinementToolName) && !string.IsNullOrEmpty(AcquireToolName) && !string.IsNullOrEmpty(FiducialToolName) && !string.IsNullOrEmpty(FiducialProcessName);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectFinderVisionProperties(IGplNameService gplNameService, string prefixName) : base(gplNameService, prefixName)
        {
            // Defaults are written to the backing fields, so no setter runs and no change event
            // fires. For example, prefix "pick" gives "pick_process", "pick_refinement_process",
            // "pick_objectfinder", "pick_refinement_objectfinder", "pick_acquire", "pick_fiducial"
            // and "pick_fiducial_process".
            modelName = "model";
            visionProcessName = prefixName + "_process";
            visionRefinementProcessName = prefixName + "_refinement_process";
            objectFinderToolName = prefixName + "_objectfinder";
            objectFinderRefinementToolName = prefixName + "_refinement_objectfinder";
            acquireToolName = prefixName + "_acquire";
            fiducialToolName = prefixName + "_fiducial";
            fiducialProcessName = prefixName + "_fiducial_process";
            // IsConfigured does not use these defaults, so a new instance's configured state
            // depends only on the base check and the names set above.
            arucoNumber = 2;
            fiducialType = FiducialType.Dict6X6_250;
            wristAxis = 4;
            // Unlike the other defaults, CameraNumber is set through the inherited member, after
            // the base constructor has run with the same prefix.
            CameraNumber = 2;
        }
    }
}
