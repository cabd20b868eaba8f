/*
 * Code-behind for a page that moves keyboard focus to its password box once loaded, so the user
 * can type immediately.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection {
    /// <summary>
    /// Interaction logic for ProtectionView.xaml
    /// </summary>
    public partial class ProtectionView : Page {
        public ProtectionView() {
            this.InitializeComponent();
            this.Loaded += this.NewProjectView_Loaded;

        }

        private void NewProjectView_Loaded(object sender, RoutedEventArgs e) {
            // Deferring focus to Loaded matters because an element outside a live visual tree
            // cannot take keyboard focus.
            this.PasswordTextBox.Focus();
        }
    }
}
