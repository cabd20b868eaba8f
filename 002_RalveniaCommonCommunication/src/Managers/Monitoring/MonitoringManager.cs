using System.Collections.Generic;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Monitoring
{
    /// <summary>
    /// The list of watched items (variables and expressions). Each item reads its own value
    /// through the shared <see cref="ManagerControllerBase.Controller"/>.
    /// </summary>
    public class MonitoringManager : ManagerControllerBase
    {
        private readonly object lockObject = new object();
        private readonly List<IGplMonitoringItem> items = new List<IGplMonitoringItem>();
        private readonly BackgroundMonitor backgroundMonitor;

        public IGplMonitoringItem[] Items
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.items.ToArray();
                }
            }
        }

        public MonitoringManager(ILanguageService languageService, ILogService logService, ControllerHelper controller)
            : base(languageService, logService, controller, nameof(MonitoringManager))
        {
            // The watched items are read again on the monitor's thread while the manager is enabled.
            this.backgroundMonitor = new BackgroundMonitor(logService, this.RefreshItems);
            this.backgroundMonitor.Interval = 500;
        }

        protected override void OnEnable()
        {
            this.backgroundMonitor.Start();
        }

        protected override void OnDisable()
        {
            this.backgroundMonitor.Stop();
        }

        private void RefreshItems()
        {
            foreach (IGplMonitoringItem item in this.Items)
            {
                (item as MonitoringItemBase)?.Refresh();
            }
        }

        /// <summary>Adds an item; an item already watched is not added twice.</summary>
        public void AddItem(IGplMonitoringItem item)
        {
            lock (this.lockObject)
            {
                if (this.items.Contains(item))
                    return;
                this.items.Add(item);
            }
            this.OnPropertyChanged(nameof(Items));
        }

        public void RemoveItem(IGplMonitoringItem item)
        {
            bool removed;
            lock (this.lockObject)
            {
                removed = this.items.Remove(item);
            }
            if (removed)
                this.OnPropertyChanged(nameof(Items));
        }
    }
}
