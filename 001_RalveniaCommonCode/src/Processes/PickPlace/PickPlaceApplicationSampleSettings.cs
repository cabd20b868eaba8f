/*
 * Adds two PickPlaceProperties groups, tagged "pick" and "place", to the shared sample settings
 * and makes both count toward readiness. Changes in either group go to the base class's
 * OnChildPropertyChanged.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes.PickPlace
{
    public class PickPlaceApplicationSampleSettings : ApplicationSampleSettingsBase
    {
        /// <summary>
        /// Private setters fix both groups at construction, so the handlers subscribed there stay
        /// attached to the live objects.
        /// </summary>
        public PickPlaceProperties PickProperties { get; private set; }
        public PickPlaceProperties PlaceProperties { get; private set; }

        public PickPlaceApplicationSampleSettings(ILanguageService languageService, ILogService logService, IGplNameService gplNameService) :
            base(languageService, logService, gplNameService)
        {
            PickProperties = new PickPlaceProperties(gplNameService, "pick");
            PlaceProperties = new PickPlaceProperties(gplNameService, "place");
            
            PickProperties.PropertyChanged += OnChildPropertyChanged;
            PlaceProperties.PropertyChanged += OnChildPropertyChanged;
        }
        
        protected override bool CheckConfiguration()
        {
            // Short-circuits left to right: if the base check fails, neither group is asked, and
            // both groups must report IsConfigured.
            return base.CheckConfiguration() && PickProperties.IsConfigured && PlaceProperties.IsConfigured;
        }
    }
}
