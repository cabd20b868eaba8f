/*
 * Page listing vision servers, where a double-click on the list connects to a server and closes
 * the page through the view model's command.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Scan;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Scan
{
    /// <summary>
    /// Interaction logic for ScanVisionServersView.xaml
    /// </summary>
    public partial class ScanVisionServersView : Page
    {
        private ScanVisionServersViewModel ViewModel => this.DataContext as ScanVisionServersViewModel;

        public ScanVisionServersView()
        {
            InitializeComponent();
        }

        private void VisionServerList_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A data context that is not a ScanVisionServersViewModel makes the double-click do
            // nothing, and CanExecute is not checked first.
            this.ViewModel?.ConnectAndCloseCommand.Execute();
        }
    }
}
