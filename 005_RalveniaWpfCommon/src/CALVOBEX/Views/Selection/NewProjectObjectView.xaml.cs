/*
 * Code-behind for a page that, once loaded, focuses its name box and puts the caret after any
 * prefilled text.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection {
    /// <summary>
    /// Interaction logic for NewProjectObjectView.xaml
    /// </summary>
    public partial class NewProjectObjectView : Page {
        public NewProjectObjectView() {
            this.InitializeComponent();

            this.Loaded += this.NewProjectView_Loaded;

        }

        private void NewProjectView_Loaded(object sender, RoutedEventArgs e) {
            this.NameTextBox.Focus();
            if (this.NameTextBox.Text.Length > 0) {
                // A zero-length selection at Length leaves the caret at the end, so typing extends
                // the name.
                this.NameTextBox.Select(this.NameTextBox.Text.Length, 0);
            }
        }
    }
}
