/*
 * Code-behind for a settings page whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Settings.Resources
{
    /// <summary>
    /// Interaction logic for EditVirtualResourceView.xaml
    /// </summary>
    public partial class EditVirtualResourceView : Page
    {
        public EditVirtualResourceView()
        {
            InitializeComponent();
        }
    }
}
