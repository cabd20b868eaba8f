/*
 * Camera change page where double-clicking the list runs the view model's accept command.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for CameraChangeView.xaml
    /// </summary>
    public partial class CameraChangeView : Page
    {
        private CameraChangeViewModel ViewModel => this.DataContext as CameraChangeViewModel;

        public CameraChangeView()
        {
            InitializeComponent();
        }

        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when the data context is not a CameraChangeViewModel; the command's
            // CanExecute is not consulted.
            this.ViewModel?.AcceptCommand.Execute();
        }
    }
}
