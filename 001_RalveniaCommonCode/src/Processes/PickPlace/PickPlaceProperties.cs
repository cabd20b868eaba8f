using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using System.ComponentModel;

namespace Ralvenia.Common.Code.Processes.PickPlace
{
    /// <summary>
    /// Container class for inputs needed to create Pick Or Place 
    /// </summary>
    public class PickPlaceProperties : ApplicationSamplePropertyBase
    {
        #region Private Fields

        private PickPlaceMode mode;
        private string positionName;
        private GplTransform position;
        private int configuration;
        private string profileName;
        #endregion

        #region Public Properties

        /// <summary>
        /// Mode of the Pallet defining the method of pallet generation
        /// </summary>
        public PickPlaceMode Mode
        {
            get => mode;
            set
            {
                if (UpdateValue(value, ref mode))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// Name of the Position Location
        /// </summary>
        public string PositionName
        {
            get => positionName;
            set
            {
                if (UpdateName(value, ref positionName))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// The position location data
        /// </summary>
        public GplTransform Position
        {
            get => position;
            set
            {
                if (UpdateValue(value, ref position))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// Name of the Profile
        /// </summary>
        public string ProfileName
        {
            get => profileName;
            set
            {
                if (UpdateName(value, ref profileName))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// Configuration of the Position
        /// </summary>
        public int Configuration
        {
            get => configuration;
            set
            {
                if (UpdateValue(value, ref configuration))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

		/// <summary>
		/// The Pallet Properties
		/// </summary>
		public PalletProperties PalletProperties { get; private set; }

		/// <summary>
		/// The Approach Properties
		/// </summary>
		public ApproachProperties ApproachProperties { get; private set; }

        /// <summary>
        /// Indicates whether has been configured based on user input
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                var isConfigured = false;

                switch (Mode)
                {
                    case PickPlaceMode.Static:
                        // Static needs the taught position, a profile name and a location name.
                        // StaticPallet checks the pallet's own state instead of the position, but
                        // still needs PositionName even though the pallet path never uses it.
                        isConfigured = position != null && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;
                    case PickPlaceMode.StaticPallet:
                        isConfigured = PalletProperties.IsConfigured && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrEmpty(PositionName);
                        break;
                }

                return isConfigured;
            }
        }

        #endregion

        #region ~Ctor

        /// <summary>
        /// Constructs the PickPlaceProperties
        /// </summary>
        /// <param name="gplNameService"></param>
        /// <param name="prefix"></param>
        public PickPlaceProperties(IGplNameService gplNameService, string prefix)
			: base(gplNameService)
        {
            // Default names derive from the prefix, for example a prefix of "pick" gives
            // "pick_profile" and "pick_location".
            profileName = prefix + "_profile";
			positionName = prefix + "_location";

			//Pallet Properties
            PalletProperties = new PalletProperties(gplNameService, prefix);
			// Changes in either child are raised again under the same property name, so anything
			// listening to this object also sees pallet and approach changes.
			PalletProperties.PropertyChanged += Properties_PropertyChanged;

			//Approach Properties
			ApproachProperties = new ApproachProperties();
			ApproachProperties.PropertyChanged += Properties_PropertyChanged;
		}

		#endregion

		#region Private Methods

		private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion
    }
}
