using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Watch
{
    /// <summary>
    /// The watch window: the items of the monitoring manager and the watch commands.
    /// </summary>
    public partial class WatchWindowControl : UserControl
    {
        public WatchWindowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The watch commands act on the row selected here; no row selected clears it.
        /// </summary>
        private void watchTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (DataContext is GplContext context)
            {
                context.WatchConfiguration.SelectedItem = e.NewValue is MonitoringItemBase item ? new WatchItem(item) : null;
            }
        }
    }
}
