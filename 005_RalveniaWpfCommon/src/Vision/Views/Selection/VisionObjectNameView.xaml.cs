/*
 * Name entry page that, when loaded, puts keyboard focus in the name box with the caret after any
 * existing text, so typing adds to it.
 */
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for VisionObjectNameView.xaml
    /// </summary>
    public partial class VisionObjectNameView : Page
    {
        public VisionObjectNameView()
        {
            InitializeComponent();
            this.Loaded += this.VisionObjectNameView_Loaded;
        }

        private void VisionObjectNameView_Loaded(object sender, RoutedEventArgs e)
        {
            this.NameTextBox.Focus();

            // Empty text skips the caret move because index 0 is already the end; a 5-character
            // name puts the caret at index 5.
            if (this.NameTextBox.Text.Length > 0)
            {
                this.NameTextBox.CaretIndex = this.NameTextBox.Text.Length;
            }
        }
    }
}
