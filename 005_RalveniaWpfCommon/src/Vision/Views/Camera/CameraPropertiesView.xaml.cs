using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Camera
{
    /// <summary>
    /// Interaction logic for CameraPropertiesView.xaml
    /// </summary>
    public partial class CameraPropertiesView : Page
    {
        public CameraPropertiesView()
        {
            InitializeComponent();
        }
    }
}
