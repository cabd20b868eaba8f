/*
 * Code-behind for the new sequence state dialog; it moves keyboard focus to the name box once the
 * view has loaded.
 */
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Selection
{
    /// <summary>
    /// Interaction logic for NewSequenceStateView.xaml
    /// </summary>
    public partial class NewSequenceStateView
    {
        public NewSequenceStateView()
        {
            this.InitializeComponent();

            this.Loaded += this.NewProjectView_Loaded;
        }

        /// <summary>
        /// Focus is set in Loaded, when the text box is in the visual tree and can take focus.
        /// </summary>
        private void NewProjectView_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the name box.
            this.NameTextBox.Focus();
        }
    }
}
