/*
 * WPF page code-behind whose constructor just loads the page's XAML markup.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Acquire
{
    public partial class CameraVideoView : Page
    {
        public CameraVideoView()
        {
            InitializeComponent();
        }
    }
}
