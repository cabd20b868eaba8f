using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch
{
    /// <summary>
    /// A row of the watch list; Handle is the monitoring item the row shows.
    /// </summary>
    public class WatchItem : NotifierBase
    {
        public MonitoringItemBase Handle { get; private set; }

        public WatchItem(MonitoringItemBase handle)
        {
            Handle = handle;
        }
    }
}
