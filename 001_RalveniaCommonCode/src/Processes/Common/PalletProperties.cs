using System;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Pallet properties class used by the ApplicationSampleProjectGenerator
    /// </summary>
    public class PalletProperties : ApplicationSamplePropertyBase
    {
        private string palletName;
        private PalletMode mode;
        private GplTransform originPosition;
        private GplTransform xPosition;
        private GplTransform yPosition;
        private GplTransform zPosition;
        private int xNumberOfSlots;
        private int yNumberOfSlots;
        private int zNumberOfSlots;

        /// <summary>
        /// Returns or sets the PC link name used to save the pallet created
        /// </summary>
        public string PalletName
        {
            get => palletName;
            set
            {
                // A pallet name change notifies IsConfigured, although the getter below depends
                // only on the mode and the positions.
                if (UpdateName(value, ref palletName, nameof(PalletName)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet mode used during its configuration
        /// </summary>
        public PalletMode Mode
        {
            // Changing Mode or any position also notifies IsConfigured, so bound views stay current.
            get => mode;
            set
            {
                if (UpdateValue(value, ref mode, nameof(Mode)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet origin position
        /// </summary>
        public GplTransform OriginPosition
        {
            get => originPosition;
            set
            {
                if (UpdateValue(value, ref originPosition, nameof(OriginPosition)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet X direction position
        /// </summary>
        public GplTransform XPosition
        {
            get => xPosition;
            set
            {
                if (UpdateValue(value, ref xPosition, nameof(XPosition)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet Y direction position
        /// </summary>
        public GplTransform YPosition
        {
            get => yPosition;
            set
            {
                if (UpdateValue(value, ref yPosition, nameof(YPosition)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet Z direction position
        /// </summary>
        public GplTransform ZPosition
        {
            get => zPosition;
            set
            {
                if (UpdateValue(value, ref zPosition, nameof(ZPosition)))
                    OnPropertyChanged(nameof(IsConfigured));
            }
        }

        /// <summary>
        /// Returns or sets the pallet number of slots in the X direction
        /// </summary>
        public int XNumberOfSlots
        {
            // Slot counts never drop below one: setting 0 or -3 stores 1, so a pallet always has
            // at least one slot in each direction.
            get => xNumberOfSlots;
            set
            {
                // value >= 1
                var val = Math.Max(1, value);
                UpdateValue(val, ref xNumberOfSlots, nameof(XNumberOfSlots));
            }
        }

        /// <summary>
        /// Returns or sets the pallet number of slots in the Y direction
        /// </summary>
        public int YNumberOfSlots
        {
            get => yNumberOfSlots;
            set
            {
                // value >= 1
                var val = Math.Max(1, value);
                UpdateValue(val, ref yNumberOfSlots, nameof(YNumberOfSlots));
            }
        }

        /// <summary>
        /// Returns or sets the pallet number of slots in the Z direction
        /// </summary>
        public int ZNumberOfSlots
        {
            get => zNumberOfSlots;
            set
            {
                // value >= 1
                var val = Math.Max(1, value);
                UpdateValue(val, ref zNumberOfSlots, nameof(ZNumberOfSlots));
            }
        }

        /// <summary>
        /// Returns if the pallet is configured
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                // Any mode not listed in the switch leaves the result false, so such a pallet is
                // never reported as configured.
                var ret = false;

                switch (Mode)
                {
                    // Each mode needs the origin plus one position per taught direction, for
                    // example OriginXY needs three positions and OriginXYZ needs four.
                    case PalletMode.OriginX:
                        ret = OriginPosition != null && XPosition != null;
                        break;
                    case PalletMode.OriginXY:
                        ret = OriginPosition != null && XPosition != null && YPosition != null;
                        break;
                    case PalletMode.OriginXYZ:
                        // This reads the zPosition field rather than the ZPosition property, but
                        // both return the same value.
                        ret = OriginPosition != null && XPosition != null && YPosition != null && zPosition != null;
                        break;
                }

                return ret;
            }
        }

        /// <summary>
        /// PalletProperties constructor
        /// </summary>
        /// <param name="gplNameService">Gpl name service</param>
        /// <param name="prefixName">Prefix name</param>
        public PalletProperties(IGplNameService gplNameService, string prefixName) : base(gplNameService)
        {
            palletName = prefixName + "_pallet";
            // Fields are assigned directly here, which skips the clamp; the value 1 already
            // satisfies the minimum.
            xNumberOfSlots = 1;
            yNumberOfSlots = 1;
            zNumberOfSlots = 1;
        }
    }
}
