/*
 * Code-behind for a WPF page that only loads its markup. ViewModel casts the DataContext to
 * ManageResourcesViewModel and yields null when the context is unset or of another type.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Project;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Project {
    /// <summary>
    /// Interaction logic for ManageResourcesView.xaml
    /// </summary>
    public partial class ManageResourcesView : Page {
        private ManageResourcesViewModel ViewModel => this.DataContext as ManageResourcesViewModel;

        public ManageResourcesView() {
            this.InitializeComponent();
        }
    }
}
