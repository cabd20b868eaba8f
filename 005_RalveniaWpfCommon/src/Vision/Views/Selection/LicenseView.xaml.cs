using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Selection
{
    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView : Page
    {
        /// <summary>
        /// This page has no code-behind logic; all behaviour comes from its XAML and bindings.
        /// </summary>
        public LicenseView()
        {
            InitializeComponent();
        }
    }
}
