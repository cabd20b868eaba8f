/*
 * Wraps one SafetyZoneConfiguration for display and editing, deriving the title, field labels and
 * which of three parameter fields are enabled from the zone's type. The item listens to the
 * configuration's PropertyChanged and re-raises each change under the same name. A ZoneType change
 * also raises every derived property, so bound views refresh labels and enabled fields together.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Processes.Robot.SafetyZones
{
    public class SafetyZoneItem : PropertyNotifierBase
    {
        /// <summary>
        /// One-based number computed once from the configuration's DatabaseID; it does not follow
        /// later changes to that ID.
        /// </summary>
        private readonly int index;

        public SafetyZoneConfiguration Configuration { get; private set; }

        public string Title => string.Format(Translate("Common_SafetyZone_Item"), StringUtils.ToString(index));

        /// <summary>
        /// Unlike Title, this shows the raw DatabaseID. For example, an item with ID 16903 reads as
        /// its translated title with index 4, followed by (PD 16903).
        /// </summary>
        public string Summary => Title + " - (PD " + StringUtils.ToString((int)Configuration.DatabaseID) + ")";

        public string Description => TranslateEnumeration(Configuration.ZoneType);

        public bool Parameter1Enabled
        {
            get { return Configuration.ZoneType != SafetyZoneType.Undefined; }
        }

        /// <summary>
        /// The enabled flags cascade. Undefined enables none, the two sphere types enable only the
        /// first field, the two cylinder types enable the first two, and every other defined type
        /// enables all three.
        /// </summary>
        public bool Parameter2Enabled
        {
            get
            {
                return Parameter1Enabled &&
                    Configuration.ZoneType != SafetyZoneType.SphereKeepOut &&
                    Configuration.ZoneType != SafetyZoneType.SphereStayWithin;
            }
        }

        public bool Parameter3Enabled
        {
            get
            {
                return Parameter2Enabled &&
                    Configuration.ZoneType != SafetyZoneType.CylinderKeepOut &&
                    Configuration.ZoneType != SafetyZoneType.CylinderStayWithin;
            }
        }

        /// <summary>
        /// Rectangular types label the fields DX, DY and DZ, cylinders label them Height then
        /// Radius, and spheres label only the first, as Radius. Any other type, including
        /// Undefined, gets an empty label, matching the disabled fields.
        /// </summary>
        public string Label1Text
        {
            get
            {
                string label = string.Empty;
                switch (Configuration.ZoneType)
                {
                    case SafetyZoneType.RectangularKeepOut:
                    case SafetyZoneType.RectangularStayWithin:
                    case SafetyZoneType.RectangularZSpeedRestricted:
                    case SafetyZoneType.RectangularXYSpeedRestricted:
                        { label = Translate("Common_SafetyZone_DX"); }
                        break;
                    case SafetyZoneType.CylinderKeepOut:
                    case SafetyZoneType.CylinderStayWithin:
                        { label = Translate("Common_SafetyZone_Height"); }
                        break;
                    case SafetyZoneType.SphereKeepOut:
                    case SafetyZoneType.SphereStayWithin:
                        { label = Translate("Common_SafetyZone_Radius"); }
                        break;

                }

                return label;
            }
        }

        public string Label2Text
        {
            get
            {
                string label = string.Empty;
                switch (Configuration.ZoneType)
                {
                    case SafetyZoneType.RectangularKeepOut:
                    case SafetyZoneType.RectangularStayWithin:
                    case SafetyZoneType.RectangularZSpeedRestricted:
                    case SafetyZoneType.RectangularXYSpeedRestricted:
                        { label = Translate("Common_SafetyZone_DY"); }
                        break;
                    case SafetyZoneType.CylinderKeepOut:
                    case SafetyZoneType.CylinderStayWithin:
                        { label = Translate("Common_SafetyZone_Radius"); }
                        break;

                }

                return label;
            }
        }

        public string Label3Text
        {
            get
            {
                string label = string.Empty;
                switch (Configuration.ZoneType)
                {
                    case SafetyZoneType.RectangularKeepOut:
                    case SafetyZoneType.RectangularStayWithin:
                    case SafetyZoneType.RectangularZSpeedRestricted:
                    case SafetyZoneType.RectangularXYSpeedRestricted:
                        { label = Translate("Common_SafetyZone_DZ"); }
                        break;
                }

                return label;
            }
        }

        public SafetyZoneItem(ILanguageService languageService, ILogService logService, SafetyZoneConfiguration configuration) : base(languageService, logService)
        {
            Configuration = configuration;
            Configuration.PropertyChanged += new PropertyChangedEventHandler(Configuration_PropertyChanged);
            // Example: a DatabaseID of 16900 gives index 1, and 16903 gives index 4.
            index = 1 + (int)Configuration.DatabaseID - 16900;
        }

        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The label and enabled properties have no setters of their own, so without these
            // notifications bindings would keep showing the previous type's fields.
            if (e.PropertyName == "ZoneType")
            {
                // Raise special events to update safety zone setup GUI
                OnPropertyChanged("Label1Text");
                OnPropertyChanged("Label2Text");
                OnPropertyChanged("Label3Text");
                OnPropertyChanged("Parameter1Enabled");
                OnPropertyChanged("Parameter2Enabled");
                OnPropertyChanged("Parameter3Enabled");
                OnPropertyChanged("Title");
                OnPropertyChanged("Description");
            }
            // Forwarded for every change, including ZoneType itself, so views bound through the
            // item see configuration edits under the same property name.
            OnPropertyChanged(e.PropertyName);
        }
    }
}
