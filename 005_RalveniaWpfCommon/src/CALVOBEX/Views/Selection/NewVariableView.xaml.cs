/*
 * Code-behind for a page that puts keyboard focus in its name box once it has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection {
    /// <summary>
    /// Interaction logic for NewVariableView.xaml
    /// </summary>
    public partial class NewVariableView : Page {
        public NewVariableView() {
            this.InitializeComponent();

            // The handler is attached after InitializeComponent, so NameTextBox already exists
            // when Loaded fires.
            this.Loaded += this.NewProjectView_Loaded;

        }

        private void NewProjectView_Loaded(object sender, RoutedEventArgs e) {
            this.NameTextBox.Focus();
        }
    }
}
