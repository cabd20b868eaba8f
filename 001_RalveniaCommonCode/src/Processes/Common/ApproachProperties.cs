using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Approach properties class used by the ApplicationSampleProjectGenerator
    /// </summary>
    public class ApproachProperties : NotifierBase
    {
        /// <summary>
        /// Backing fields are assigned directly in the constructor so defaults raise no change
        /// notifications.
        /// </summary>
        private bool isWorldApproach;
        private double approachHeight;
        private bool isVerticalCarrier;
        private double carrierToolApproachHeight;
        private double carrierWorldApproachHeight;

        /// <summary>
        /// Returns if the approach is world or tool
        /// </summary>
        public bool IsWorldApproach
        {
            get => isWorldApproach;
            set => UpdateValue(value, ref isWorldApproach, nameof(IsWorldApproach));
        }

        /// <summary>
        /// Returns the vertical direction used to approach a station or the horizontal direction for a carrier
        /// </summary>
        public double ApproachHeight
        {
            get => approachHeight;
            set => UpdateValue(value, ref approachHeight, nameof(ApproachHeight));
        }

        /// <summary>
        /// Returns if the carrier approach is vertical or not
        /// </summary>
        public bool IsVerticalCarrier
        {
            get => isVerticalCarrier;
            set
            {
                // IsHorizontalCarrier is derived from this flag, so a change notification is
                // raised for it too, but only when UpdateValue reports an actual change.
                if (UpdateValue(value, ref isVerticalCarrier, nameof(IsVerticalCarrier))) 
                    OnPropertyChanged(nameof(IsHorizontalCarrier));
            }
        }

        /// <summary>
        /// Returns if the carrier approach is horizontal or not
        /// </summary>
        public bool IsHorizontalCarrier => !IsVerticalCarrier;

        /// <summary>
        /// Returns the carrier approach position in tool coordinates
        /// </summary>
        public double CarrierToolApproachHeight
        {
            get => carrierToolApproachHeight;
            set => UpdateValue(value, ref carrierToolApproachHeight, nameof(CarrierToolApproachHeight));
        }

        /// <summary>
        /// Returns the carrier approach position in world coordinates for pick and in other coordinates for place.
        /// Place calculation must take in account carrier judgement point
        /// </summary>
        public double CarrierWorldApproachHeight
        {
            get => carrierWorldApproachHeight;
            set => UpdateValue(value, ref carrierWorldApproachHeight, nameof(CarrierWorldApproachHeight));
        }

        /// <summary>
        /// ApproachProperties constructor
        /// </summary>
        public ApproachProperties()
        {
            // Defaults give a world approach of 50 for stations and vertical carriers, while
            // horizontal carriers start with a tool approach of 100 and a world approach of 25.
            isWorldApproach = true; // Approach is done in world

            // Approach and departure height for station point and vertical carriers
            approachHeight = 50.0;

            // Horizontal carriers
            isVerticalCarrier = false;
            // Carrier heights are kept apart from ApproachHeight so horizontal carriers can use
            // their own distances along the tool and world axes.
            carrierToolApproachHeight = 100.0; // Tool approach is used for horizontal carriers
            carrierWorldApproachHeight = 25.0; // World approach is used for horizontal carriers
        }
    }
}
