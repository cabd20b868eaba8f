/*
 * Code-behind for the pixel calibration page; its constructor only loads the layout from the
 * markup and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Point = System.Windows.Point;

namespace Ralvenia.Wpf.Common.Vision.Views.Calibrations.Pixel
{
    /// <summary>
    /// Interaction logic for PixelCalibrationView.xaml
    /// </summary>
    public partial class PixelCalibrationView : Page
    {
        public PixelCalibrationView()
        {
            InitializeComponent();
        }
    }
}
