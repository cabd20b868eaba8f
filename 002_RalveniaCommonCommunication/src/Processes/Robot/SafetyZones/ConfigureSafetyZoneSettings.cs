/*
 * Exposes the editable list of safety zones and turns every change to that collection into a
 * SafetyZones property notification, which ConfigureSafetyZoneProcess.SettingChanged listens for
 * to refresh its command states.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Collections.Specialized;

namespace Ralvenia.Common.Communication.Processes.Robot.SafetyZones
{
    public class ConfigureSafetyZoneSettings : ProcessSettings
    {
        /// <summary>
        /// Assigned only in the constructor, so the collection-changed subscription made there
        /// stays attached.
        /// </summary>
        public ExtendedObservableCollection<SafetyZoneItem> SafetyZones { get; private set; }

        public ConfigureSafetyZoneSettings(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            SafetyZones = new ExtendedObservableCollection<SafetyZoneItem>();
            SafetyZones.CollectionChanged += new NotifyCollectionChangedEventHandler(SafetyZones_CollectionChanged);
        }

        private void SafetyZones_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("SafetyZones");
        }
    }
}
