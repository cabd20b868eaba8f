using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Threads
{
    /// <summary>
    /// The thread tree: threads with their stack frames beneath them.
    /// </summary>
    public class TreeListView : TreeView
    {
    }
}
