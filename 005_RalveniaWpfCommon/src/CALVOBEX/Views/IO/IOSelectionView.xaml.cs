using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.IO
{
    /// <summary>
    /// Signal picker; selection rules sit in the view model.
    /// </summary>
    public partial class IOSelectionView : UserControl
    {
        public IOSelectionView()
        {
            InitializeComponent();
        }
    }
}
