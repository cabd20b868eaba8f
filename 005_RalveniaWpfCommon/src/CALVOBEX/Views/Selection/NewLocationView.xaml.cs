using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Selection
{
    /// <summary>
    /// Asks the name and kind of a new location; the name box takes focus once loaded.
    /// </summary>
    public partial class NewLocationView : UserControl
    {
        public NewLocationView()
        {
            InitializeComponent();
            Loaded += (s, e) => NameTextBox.Focus();
        }
    }
}
