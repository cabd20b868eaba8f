/*
 * Moves keyboard focus to the find field whenever the data context changes, and to any text box
 * whose text changes while it lacks focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Find
{
    public partial class FindReplaceControl : UserControl
    {
        public FindReplaceControl()
        {
            InitializeComponent();

            this.DataContextChanged += FindReplaceControl_DataContextChanged;
        }

        private void FindReplaceControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FindField.Focus();
        }

        private void FindField_TextChanged(object sender, TextChangedEventArgs e)
        {
            // If text is changed while another element holds focus, focus is pulled back to the
            // text box that changed.
            if(e.OriginalSource is TextBox textBox && !textBox.IsFocused)
            {
                textBox.Focus();
            }
        }
    }
}
