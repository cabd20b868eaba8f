/*
 * Describes one side of a dual-stereo sample, pick or place, as a set of change-notifying values
 * plus three child property objects. The Mode value decides which values must be filled in before
 * IsConfigured is true. Every setter except FramePosition's raises an extra IsConfigured change
 * when UpdateValue or UpdateName returns true. The constructor creates the child objects, and
 * their change events are re-raised on this object under the same property name.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes.DualStereo
{
	public class DualStereoProperties : ApplicationSamplePropertyBase
    {
        #region Properties

        #region Mode

        private DualStereoMode mode; 

        /// <summary>
        /// Mode selects which branch of IsConfigured applies. The extra IsConfigured notification
        /// is sent only when UpdateValue returns true.
        /// </summary>
        public DualStereoMode Mode
        {
            get => mode;

            set
            {
                if (UpdateValue(value, ref mode, nameof(Mode)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region FrameName

        private string frameName;

        public string FrameName
        {
            get => frameName;

            set
            {
                if (UpdateName(value, ref frameName, nameof(FrameName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        #endregion

        #region FramePosition

        private GplTransform framePosition;

        public GplTransform FramePosition
        {
            get => framePosition;

            // IsConfigured does not read FramePosition, so this setter raises only its own change.
            set => UpdateValue(value, ref framePosition, nameof(FramePosition));
        }

        #endregion

        #region PositionName

        private string positionName;

        public string PositionName
        {
            get => positionName;

            set
            {
                if(UpdateName(value, ref positionName, nameof(PositionName)))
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

        #region PalletProperties

        /// <summary>
        /// In the two pallet modes, PalletProperties.IsConfigured stands in for the Position check.
        /// </summary>
        public PalletProperties PalletProperties { get; private set; }

        #endregion

        #region ApproachProperties

        /// <summary>
        /// IsConfigured does not read ApproachProperties, but its changes are still forwarded
        /// through Properties_PropertyChanged.
        /// </summary>
        public ApproachProperties ApproachProperties { get; private set; }

        #endregion

        #region VisionProperties

        /// <summary>
        /// VisionProperties.IsConfigured is required only in the two dual-stereo modes.
        /// </summary>
        public DualStereoVisionProperties VisionProperties { get; private set; }
        #endregion

        #region IsConfigured

        public bool IsConfigured
        {
            get
            {
                var position = false;

                // Static and StaticPallet need a profile name and a position name, plus either
                // Position or a configured pallet. The two dual-stereo modes also need FrameName
                // and configured vision properties. Any Mode value not listed leaves the result
                // false. Example: StaticDualStereo with Position set, the default names kept and
                // VisionProperties not yet configured gives false.
                switch (Mode)
                {
                    case DualStereoMode.Static:

                        position = Position != null && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;

                    case DualStereoMode.StaticPallet:

                        position = PalletProperties.IsConfigured && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;

                    case DualStereoMode.StaticDualStereo:

                        position = Position != null && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName) && !string.IsNullOrEmpty(FrameName) && VisionProperties.IsConfigured;
                        break;

                    case DualStereoMode.StaticPalletDualStereo:

                        position = PalletProperties.IsConfigured && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName) && !string.IsNullOrEmpty(FrameName) && VisionProperties.IsConfigured;
                        break;
                }

                return position;
            }
        }
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults come from the prefix and are written straight to the backing fields, so no
        /// setter runs and no change event fires. For example, prefix "pick" gives "pick_profile",
        /// "pick_frame" and "pick_location". Mode is left at its enum default.
        /// </summary>
        public DualStereoProperties(IGplNameService gplNameService, string prefix) : base(gplNameService)
        {
            profileName = prefix + "_profile";
            frameName = prefix + "_frame";
            positionName = prefix + "_location";
            // The pallet and vision children get the same prefix, and this object subscribes to
            // the events of all three children so their changes surface here.
            PalletProperties = new PalletProperties(gplNameService, prefix);
            PalletProperties.PropertyChanged += Properties_PropertyChanged;
            ApproachProperties = new ApproachProperties();
            ApproachProperties.PropertyChanged += Properties_PropertyChanged;
            VisionProperties = new DualStereoVisionProperties(gplNameService, prefix);
            VisionProperties.PropertyChanged += Properties_PropertyChanged;
        }
        
        
        /// <summary>
        /// Re-raises the child's property name unchanged. A child change named IsConfigured
        /// therefore reaches listeners as an IsConfigured change of this object, which matters
        /// because the pallet and dual-stereo branches read the children's IsConfigured.
        /// </summary>
        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
