/*
 * Code-behind page for the conditional editor; it only loads its XAML layout and has no logic of
 * its own.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Conditionals
{
    /// <summary>
    /// Interaction logic for ConditionalEditView.xaml
    /// </summary>
    public partial class ConditionalEditView : Page
    {
        public ConditionalEditView()
        {
            this.InitializeComponent();
        }
    }
}
