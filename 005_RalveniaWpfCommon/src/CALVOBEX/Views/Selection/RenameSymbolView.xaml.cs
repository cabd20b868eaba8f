/*
 * Code-behind for a page that focuses its name box on load, so a new name can be typed at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection {
    /// <summary>
    /// Interaction logic for RenameSymbolView.xaml
    /// </summary>
    public partial class RenameSymbolView : Page {
        public RenameSymbolView() {
            this.InitializeComponent();

            // The Loaded subscription lives as long as the page, and each Loaded event moves focus
            // back to the box.
            this.Loaded += this.NewProjectView_Loaded;

        }

        private void NewProjectView_Loaded(object sender, RoutedEventArgs e) {
            this.NameTextBox.Focus();
        }
    }
}
