/*
 * Observable settings for teaching a pallet: the pallet mode, taught origin and axis locations
 * with their location-data sources, slot counts per axis, and calculated spacings and frame. Every
 * property goes through UpdateValue. Only the slot-count setters change the incoming value,
 * raising it to at least 1. Each source has a matching Created flag, and CreatedLocations collects
 * the sources whose flag is set, limited by Mode to the axes the pallet uses. The constructor sets
 * the starting values on the fields directly, bypassing the setters.
 */
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Processes.Robot.PalletTeach
{
    public class PalletTeachSettings : ProcessSettings
    {
        #region Fields

        /// <summary>
        /// Decides which of the Y and Z sources CreatedLocations includes; it starts as
        /// OneDimensionalPallet.
        /// </summary>
        private PalletTeachMode mode;
        private GplTransform originLocation;
        private GplTransform xLocation;
        private GplTransform yLocation;
        private GplTransform zLocation;
        /// <summary>
        /// The constructor does not set this field, so it stays null until assigned, unlike the
        /// four taught locations.
        /// </summary>
        private GplTransform calculatedFrame;
        /// <summary>
        /// Each count is kept at 1 or more by its setter and starts at 1.
        /// </summary>
        private int xNumberOfSlots;
        private int yNumberOfSlots;
        private int zNumberOfSlots;
        /// <summary>
        /// The setters accept any double, negative values included.
        /// </summary>
        private double calculatedXSpacing;
        private double calculatedYSpacing;
        private double calculatedZSpacing;

        /// <summary>
        /// These start null. Each pairs with the Created flag of the same name, which decides
        /// whether CreatedLocations returns it.
        /// </summary>
        private LocationData originLocationSource;
        private LocationData xLocationSource;
        private LocationData yLocationSource;
        private LocationData zLocationSource;
        private LocationData robotAtOriginSource;

        /// <summary>
        /// All start false, so CreatedLocations is empty until one of them is set.
        /// </summary>
        private bool originLocationSourceCreated;
        private bool xLocationSourceCreated;
        private bool yLocationSourceCreated;
        private bool zLocationSourceCreated;
        private bool robotAtOriginSourceCreated;

        #endregion

        #region Properties

        public PalletTeachMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                this.UpdateValue(value, ref this.mode, "Mode");
            }
        }

        public GplTransform OriginLocation
        {
            get
            {
                return this.originLocation;
            }
            set
            {
                this.UpdateValue(value, ref this.originLocation, "OriginLocation");
            }
        }

        public GplTransform XLocation
        {
            get
            {
                return this.xLocation;
            }
            set
            {
                this.UpdateValue(value, ref this.xLocation, "XLocation");
            }
        }

        public GplTransform YLocation
        {
            get
            {
                return this.yLocation;
            }
            set
            {
                this.UpdateValue(value, ref this.yLocation, "YLocation");
            }
        }

        public GplTransform ZLocation
        {
            get
            {
                return this.zLocation;
            }
            set
            {
                this.UpdateValue(value, ref this.zLocation, "ZLocation");
            }
        }

        public LocationData OriginLocationSource
        {
            get
            {
                return this.originLocationSource;
            }
            set
            {
                this.UpdateValue(value, ref this.originLocationSource, "OriginLocationSource");
            }
        }

        public bool OriginLocationSourceCreated
        {
            get
            {
                return this.originLocationSourceCreated;
            }
            set
            {
                this.UpdateValue(value, ref this.originLocationSourceCreated, "OriginLocationSourceCreated");
            }
        }

        public LocationData XLocationSource
        {
            get
            {
                return this.xLocationSource;
            }
            set
            {
                this.UpdateValue(value, ref this.xLocationSource, "XLocationSource");
            }
        }

        public bool XLocationSourceCreated
        {
            get
            {
                return this.xLocationSourceCreated;
            }
            set
            {
                this.UpdateValue(value, ref this.xLocationSourceCreated, "XLocationSourceCreated");
            }
        }

        public LocationData YLocationSource
        {
            get
            {
                return this.yLocationSource;
            }
            set
            {
                this.UpdateValue(value, ref this.yLocationSource, "YLocationSource");
            }
        }

        public bool YLocationSourceCreated
        {
            get
            {
                return this.yLocationSourceCreated;
            }
            set
            {
                this.UpdateValue(value, ref this.yLocationSourceCreated, "YLocationSourceCreated");
            }
        }

        public LocationData ZLocationSource
        {
            get
            {
                return this.zLocationSource;
            }
            set
            {
                this.UpdateValue(value, ref this.zLocationSource, "ZLocationSource");
            }
        }

        public bool ZLocationSourceCreated
        {
            get
            {
                return this.zLocationSourceCreated;
            }
            set
            {
                this.UpdateValue(value, ref this.zLocationSourceCreated, "ZLocationSourceCreated");
            }
        }

        public LocationData RobotAtOriginSource
        {
            get
            {
                return this.robotAtOriginSource;
            }
            set
            {
                this.UpdateValue(value, ref this.robotAtOriginSource, "RobotAtOriginSource");
            }
        }

        public bool RobotAtOriginSourceCreated
        {
            get
            {
                return this.robotAtOriginSourceCreated;
            }
            set
            {
                this.UpdateValue(value, ref this.robotAtOriginSourceCreated, "RobotAtOriginSourceCreated");
            }
        }

        public int XNumberOfSlots
        {
            get
            {
                return this.xNumberOfSlots;
            }
            set
            {
                // Example: setting 0 or -3 stores 1, and setting 4 stores 4. The clamped value is
                // what reaches UpdateValue, so a later read returns 1, not the value passed in.
                int newValue = Math.Max(1, value);
                this.UpdateValue(newValue, ref this.xNumberOfSlots, "XNumberOfSlots");
            }
        }

        public int YNumberOfSlots
        {
            get
            {
                return this.yNumberOfSlots;
            }
            set
            {
                // Same clamp as for X: any value below 1 becomes 1.
                int newValue = Math.Max(1, value);
                this.UpdateValue(newValue, ref this.yNumberOfSlots, "YNumberOfSlots");
            }
        }

        public int ZNumberOfSlots
        {
            get
            {
                return this.zNumberOfSlots;
            }
            set
            {
                // Same clamp. Z keeps its count even in modes that do not use the Z axis.
                int newValue = Math.Max(1, value);
                this.UpdateValue(newValue, ref this.zNumberOfSlots, "ZNumberOfSlots");
            }
        }

        public double CalculatedXSpacing
        {
            get
            {
                return this.calculatedXSpacing;
            }
            set
            {
                this.UpdateValue(value, ref this.calculatedXSpacing, "CalculatedXSpacing");
            }
        }

        public double CalculatedYSpacing
        {
            get
            {
                return this.calculatedYSpacing;
            }
            set
            {
                this.UpdateValue(value, ref this.calculatedYSpacing, "CalculatedYSpacing");
            }
        }

        public double CalculatedZSpacing
        {
            get
            {
                return this.calculatedZSpacing;
            }
            set
            {
                this.UpdateValue(value, ref this.calculatedZSpacing, "CalculatedZSpacing");
            }
        }

        public GplTransform CalculatedFrame
        {
            get
            {
                return this.calculatedFrame;
            }
            set
            {
                this.UpdateValue(value, ref this.calculatedFrame, "CalculatedFrame");
            }
        }

        /// <summary>
        /// Builds a new array on every read, so changing the returned array does not affect these
        /// settings.
        /// </summary>
        public LocationData[] CreatedLocations
        {
            get
            {
                List<LocationData> locations = new List<LocationData>();
                // The order is fixed: robot-at-origin, origin, X, then Y and Z as the mode allows.
                // An entry is added for each true flag, even if its source is null.
                if (this.RobotAtOriginSourceCreated)
                    locations.Add(this.RobotAtOriginSource);

                if (this.OriginLocationSourceCreated)
                    locations.Add(this.OriginLocationSource);

                if (this.XLocationSourceCreated)
                    locations.Add(this.XLocationSource);

                // Reads the mode field directly. OneDimensionalPallet has no case, so only the
                // first three sources can appear. Example: in TwoDimensionalPallet with all five
                // flags true, the result is robot-at-origin, origin, X and Y, and the Z source is
                // left out.
                switch (this.mode)
                {
                    case PalletTeachMode.TwoDimensionalPallet:
                        if (this.YLocationSourceCreated)
                            locations.Add(this.YLocationSource);
                        break;
                    case PalletTeachMode.ThreeDimensionalPallet:
                        if (this.YLocationSourceCreated)
                            locations.Add(this.YLocationSource);
                        if (this.ZLocationSourceCreated)
                            locations.Add(this.ZLocationSource);
                        break;
                }

                return locations.ToArray();
            }
        }

        #endregion

        #region Constructor

        public PalletTeachSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // The four taught locations start as new GplTransform objects, so they are not null
            // before any teaching.
            this.originLocation = new GplTransform();
            this.xLocation = new GplTransform();
            this.yLocation = new GplTransform();
            this.zLocation = new GplTransform();

            // Assigned to the fields, bypassing the clamping setters; 1 already meets their
            // minimum.
            this.xNumberOfSlots = 1;
            this.yNumberOfSlots = 1;
            this.zNumberOfSlots = 1;

            this.mode = PalletTeachMode.OneDimensionalPallet;
        }

        #endregion
    }
}
