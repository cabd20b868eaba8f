using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.General.Views.License
{
    /// <summary>
    /// Interaction logic for LicenseConfirmView.xaml; the page works through its bindings.
    /// </summary>
    public partial class LicenseConfirmView : Page
    {
        public LicenseConfirmView()
        {
            InitializeComponent();
        }
    }
}
