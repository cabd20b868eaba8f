using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.General.Views.License
{
    /// <summary>
    /// Interaction logic for LicenseView.xaml; the page works through its bindings.
    /// </summary>
    public partial class LicenseView : Page
    {
        public LicenseView()
        {
            InitializeComponent();
        }
    }
}
