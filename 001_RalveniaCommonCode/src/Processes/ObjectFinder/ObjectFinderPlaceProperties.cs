/*
 * Describes the place side of an object-finder sample, where Mode chooses between a single fixed
 * position and a pallet. It keeps profile, frame and position names with their transforms, plus
 * pallet and approach child objects whose change events are re-raised here unchanged. Every setter
 * except FramePosition's raises an extra IsConfigured change when UpdateValue or UpdateName
 * returns true.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
	public class ObjectFinderPlaceProperties : ApplicationSamplePropertyBase
    {
        #region Properties

        #region Mode

        /// <summary>
        /// Mode picks the IsConfigured branch. Unlike the pick side, this set has no vision
        /// properties to check.
        /// </summary>
        private ObjectFinderPlaceMode mode;

        public ObjectFinderPlaceMode Mode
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

            // Frame position raises only its own change; IsConfigured does not read it.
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
        /// Its IsConfigured stands in for Position only when Mode is StaticPallet.
        /// </summary>
        public PalletProperties PalletProperties { get; private set; }

        #endregion

        #region ApproachProperties

        /// <summary>
        /// IsConfigured does not read ApproachProperties; its changes are only forwarded.
        /// </summary>
        public ApproachProperties ApproachProperties { get; private set; }

        #endregion

        #region IsConfigured

        public bool IsConfigured
        {
            get
            {
                var position = false;

                // Static needs Position plus non-empty profile and position names, and
                // StaticPallet swaps Position for a configured pallet. Any other Mode value
                // returns false. Example: StaticPallet with the default names and an unconfigured
                // pallet gives false even when Position is set.
                switch (Mode)
                {
                    case ObjectFinderPlaceMode.Static:

                        position = Position != null && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;

                    case ObjectFinderPlaceMode.StaticPallet:

                        position = PalletProperties.IsConfigured && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;
                }

                return position;
            }
        }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults go to the backing fields without raising events. For example, prefix "place"
        /// gives "place_profile", "place_frame" and "place_location". The transforms are left
        /// unassigned, so Static mode reports false until Position is set.
        /// </summary>
        public ObjectFinderPlaceProperties(IGplNameService gplNameService, string prefix) : base(gplNameService)
        {
            profileName = prefix + "_profile";
            frameName = prefix + "_frame";
            positionName = prefix + "_location";
            // The pallet child gets the same prefix; ApproachProperties is created without one.
            PalletProperties = new PalletProperties(gplNameService, prefix);
            PalletProperties.PropertyChanged += Properties_PropertyChanged;
            ApproachProperties = new ApproachProperties();
            ApproachProperties.PropertyChanged += Properties_PropertyChanged;
        }
        
        /// <summary>
        /// Re-raises child property names unchanged, so a pallet change named IsConfigured is seen
        /// as this object's IsConfigured change.
        /// </summary>
        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion
    }
}
