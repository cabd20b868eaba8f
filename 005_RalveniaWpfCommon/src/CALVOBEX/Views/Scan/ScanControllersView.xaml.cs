/*
 * Page code-behind where a double-click on the controller list runs ConnectAndCloseCommand of a
 * ScanControllersViewModel DataContext. ViewModel is re-read from DataContext on every access, so
 * a different or missing context does nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Scan;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Scan
{
    /// <summary>
    /// Interaction logic for ScanControllersView.xaml
    /// </summary>
    public partial class ScanControllersView : Page
    {
        private ScanControllersViewModel ViewModel => DataContext as ScanControllersViewModel;

        public ScanControllersView()
        {
            InitializeComponent();
        }

        private void ControllerList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel?.ConnectAndCloseCommand.Execute();
        }
    }
}
