using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch
{
    /// <summary>
    /// The state of the watch window that the watch commands act on.
    /// </summary>
    public class WatchConfiguration : NotifierBase
    {
        private WatchItem selectedItem;

        public WatchItem SelectedItem
        {
            get => selectedItem;
            set => UpdateValue(value, ref selectedItem);
        }
    }
}
