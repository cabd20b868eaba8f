/*
 * Code-behind for a page whose only behavior is giving keyboard focus to its name box when shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection {
    /// <summary>
    /// Interaction logic for NewProjectView.xaml
    /// </summary>
    public partial class NewProjectView : Page {
        public NewProjectView() {
            this.InitializeComponent();

            // Focus waits for Loaded because the page must be in a visual tree before keyboard
            // focus can land.
            this.Loaded += this.NewProjectView_Loaded;

        }

        private void NewProjectView_Loaded(object sender, RoutedEventArgs e) {
            this.NameTextBox.Focus();
        }
    }
}
