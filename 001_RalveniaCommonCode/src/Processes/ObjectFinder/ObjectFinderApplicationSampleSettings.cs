/*
 * Holds the object-finder sample settings as a pick property set and a place property set of
 * different types, created with the prefixes "pick" and "place". The sample counts as configured
 * only when the base check and both sets' IsConfigured all hold.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
	public class ObjectFinderApplicationSampleSettings : ApplicationSampleSettingsBase
    {
        public ObjectFinderPickProperties PickProperties { get; private set; } 

        public ObjectFinderPlaceProperties PlaceProperties { get; private set; } 

        #region Constructor

        public ObjectFinderApplicationSampleSettings(ILanguageService languageService, ILogService logService, IGplNameService gplNameService) : base(languageService, logService, gplNameService)
        {
            PickProperties = new ObjectFinderPickProperties(gplNameService, "pick");
            PlaceProperties = new ObjectFinderPlaceProperties(gplNameService, "place");

            // Change events from each set go to the inherited OnChildPropertyChanged handler.
            PickProperties.PropertyChanged += OnChildPropertyChanged;
            PlaceProperties.PropertyChanged += OnChildPropertyChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The checks are evaluated left to right and short-circuit, so a failed base check skips
        /// both property-set checks.
        /// </summary>
        protected override bool CheckConfiguration()
        {
            return base.CheckConfiguration() && PickProperties.IsConfigured && PlaceProperties.IsConfigured;
        }

        #endregion
    }
}
