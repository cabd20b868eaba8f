using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.General.Views.Drawing.Settings.Resources
{
    /// <summary>
    /// Interaction logic for EditVisualResourceView.xaml; the page works through its bindings.
    /// </summary>
    public partial class EditVisualResourceView : Page
    {
        public EditVisualResourceView()
        {
            InitializeComponent();
        }
    }
}
