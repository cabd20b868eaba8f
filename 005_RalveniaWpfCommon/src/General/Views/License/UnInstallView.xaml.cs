using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.General.Views.License
{
    /// <summary>
    /// Interaction logic for UnInstallView.xaml; the page works through its bindings.
    /// </summary>
    public partial class UnInstallView : Page
    {
        public UnInstallView()
        {
            InitializeComponent();
        }
    }
}
