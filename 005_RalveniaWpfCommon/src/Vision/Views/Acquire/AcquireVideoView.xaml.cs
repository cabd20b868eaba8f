using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Acquire
{
    /// <summary>
    /// Interaction logic for AcquireVideoView.xaml
    /// </summary>
    public partial class AcquireVideoView : Page
    {
        public AcquireVideoView()
        {
            InitializeComponent();
        }
    }
}
