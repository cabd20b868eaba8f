/*
 * Holds the dual-stereo sample settings as two independent property sets, one built with the
 * prefix "pick" and one with "place". The whole sample counts as configured only when the base
 * check passes and both sets report IsConfigured.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.DualStereo
{
    public class DualStereoApplicationSampleSettings : ApplicationSampleSettingsBase
    {
        public DualStereoProperties PickProperties { get; private set; } 

        public DualStereoProperties PlaceProperties { get; private set; }

        #region Constructor

        public DualStereoApplicationSampleSettings(ILanguageService languageService, ILogService logService, IGplNameService gplNameService) : base(languageService, logService, gplNameService)
        {
            PickProperties = new DualStereoProperties(gplNameService, "pick");
            PlaceProperties = new DualStereoProperties(gplNameService, "place");
            
            // Change events from each set go to the inherited OnChildPropertyChanged handler.
            PickProperties.PropertyChanged += OnChildPropertyChanged;
            PlaceProperties.PropertyChanged += OnChildPropertyChanged;
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// The checks short-circuit left to right, so a failed base check skips both property-set
        /// checks.
        /// </summary>
        protected override bool CheckConfiguration()
        {
            return base.CheckConfiguration() && PickProperties.IsConfigured && PlaceProperties.IsConfigured;
        }

        #endregion
    }
}
