using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection
{
    /// <summary>
    /// Asks the name of a library project; the name box takes focus once loaded.
    /// </summary>
    public partial class NewProjectLibraryView : UserControl
    {
        public NewProjectLibraryView()
        {
            InitializeComponent();
            Loaded += (s, e) => NameComboBox.Focus();
        }
    }
}
