/*
 * Project selection page. A double-click on the list runs the view model's accept command, and in
 * new-project mode, loading the page moves keyboard focus to the name box.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for SelectProjectView.xaml
    /// </summary>
    public partial class SelectProjectView : Page
    {
        private SelectProjectViewModel ViewModel => this.DataContext as SelectProjectViewModel;

        public SelectProjectView()
        {
            InitializeComponent();

            this.Loaded += this.SelectProjectView_Loaded;
        }

        private void SelectProjectView_Loaded(object sender, RoutedEventArgs e)
        {
            // The data context must already be a SelectProjectViewModel when Loaded fires. The
            // mode is read on each load, so a later change to NewProjectMode does not move focus.
            if (this.ViewModel.NewProjectMode)
            {
                this.NameTextBox.Focus();
            }
        }

        private void ListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ViewModel?.AcceptCommand.Execute();
        }
    }
}
