using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Managers.DataLogs;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
    /// <summary>
    /// Keeps the display settings last registered for each data log source, so a data log of the
    /// same source and data types opens as the previous one was left.
    /// </summary>
    public class DataLogDisplaySettingsService : IDataLogDisplaySettingsService
    {
        #region - Members -

        private readonly object lockObject = new object();
        private readonly Dictionary<DataLogSource, DataLogDisplaySettings> settings = new Dictionary<DataLogSource, DataLogDisplaySettings>();

        #endregion

        #region - Methods -

        public void Register(DataLogDisplaySettings displaySettings)
        {
            lock (lockObject)
            {
                settings[displaySettings.Source] = displaySettings;
            }
        }

        public bool GetDisplaySettings(DataLogSource source, DataLog dataLog, out DataLogDisplaySettings displaySettings)
        {
            lock (lockObject)
            {
                // The settings only fit a data log with the same data types in the same order.
                return settings.TryGetValue(source, out displaySettings)
                    && displaySettings.DataNames.SequenceEqual(dataLog.DataTypes.Select(d => d.Description));
            }
        }

        #endregion
    }
}
