using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection
{
    /// <summary>
    /// Asks the alias and folder of a repository to link; the alias box takes focus once loaded.
    /// </summary>
    public partial class LinkRepositoryView : UserControl
    {
        public LinkRepositoryView()
        {
            InitializeComponent();
            Loaded += (s, e) => AliasTextBox.Focus();
        }
    }
}
