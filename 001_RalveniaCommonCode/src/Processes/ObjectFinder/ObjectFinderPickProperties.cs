/*
 * Describes the pick side of an object-finder sample: a robot position, a vision position, a
 * vision plane, several named items and a nested vision property set. Every setter except
 * ApproachHeight's raises an extra IsConfigured change when UpdateValue or UpdateName returns
 * true. The nested set's change events are re-raised here under the same name.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
	public class ObjectFinderPickProperties : ApplicationSamplePropertyBase
    {
        #region Properties

        #region PositionName

        private string positionName;

        public string PositionName
        {
            get => positionName;

            set
            {
                if (UpdateName(value, ref positionName, nameof(PositionName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region Position

        private GplTransform position;

        public GplTransform Position
        {
            get => position;

            set
            {
                if (UpdateValue(value, ref position, nameof(Position)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region OffsetName

        private string offsetName;

        public string OffsetName
        {
            get => offsetName;

            set
            {
                if (UpdateName(value, ref offsetName, nameof(OffsetName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region VisionPlane

        /// <summary>
        /// VisionPlane, VisionPosition and Position must each be non-null for IsConfigured to be
        /// true.
        /// </summary>
        private GplTransform visionPlane;

        public GplTransform VisionPlane
        {
            get => visionPlane;

            set
            {
                if (UpdateValue(value, ref visionPlane, nameof(VisionPlane)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region VisionPlaneName

        private string visionPlaneName;

        public string VisionPlaneName
        {
            get => visionPlaneName;

            set
            {
                if (UpdateName(value, ref visionPlaneName, nameof(VisionPlaneName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region VisionPosition

        private GplTransform visionPosition;

        public GplTransform VisionPosition
        {
            get => visionPosition;

            set
            {
                if (UpdateValue(value, ref visionPosition, nameof(VisionPosition)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region ProfileName

        private string profileName;

        public string ProfileName
        {
            get => profileName;

            set
            {
                if (UpdateName(value, ref profileName, nameof(ProfileName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region Configuration

        private int configuration;

        public int Configuration
        {
            get => configuration;

            set
            {
                if (UpdateValue(value, ref configuration, nameof(Configuration)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region ApproachHeight

        /// <summary>
        /// IsConfigured does not check ApproachHeight, and its setter raises only its own change.
        /// It starts at 0.
        /// </summary>
        private double approachHeight;

        public double ApproachHeight
        {
            get => approachHeight;

            set => UpdateValue(value, ref approachHeight, nameof(ApproachHeight));
        }

        #endregion

        #region VisionProperties

        /// <summary>
        /// Created in the constructor with the same prefix. Its IsConfigured is part of this
        /// object's IsConfigured.
        /// </summary>
        public ObjectFinderVisionProperties VisionProperties { get; private set; }

        #endregion

        #region IsConfigured

        /// <summary>
        /// Needs all three transforms non-null, the four names non-empty and the vision set
        /// configured; Configuration and ApproachHeight are not read. The constructor fills every
        /// name but never assigns the transform fields, so the result stays false until all three
        /// transforms are set.
        /// </summary>
        public bool IsConfigured => (position != null) && (visionPosition != null) && (visionPlane != null) && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName) && !string.IsNullOrEmpty(OffsetName) && !string.IsNullOrEmpty(VisionPlaneName) && VisionProperties.IsConfigured;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Names are written straight to the backing fields, bypassing the setters and their
        /// events. For example, prefix "pick" gives "pick_profile", "pick_location", "pick_offset"
        /// and "pick_vision_plane".
        /// </summary>
        public ObjectFinderPickProperties(IGplNameService gplNameService, string prefix) : base(gplNameService)
        {
            profileName = prefix + "_profile";
            positionName = prefix + "_location";
            offsetName = prefix + "_offset";
            visionPlaneName = prefix + "_vision_plane";
            VisionProperties = new ObjectFinderVisionProperties(gplNameService, prefix);
            VisionProperties.PropertyChanged += Properties_PropertyChanged;
        }

        /// <summary>
        /// Forwards the vision set's property name unchanged, so a change it raises as IsConfigured
        /// appears here under that same name.
        /// </summary>
        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion
    }
}
