/*
 * Code-behind for the vision results page; it only loads its XAML and adds no handlers.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Results
{
    /// <summary>
    /// Interaction logic for VisionResultsDisplayView.xaml
    /// </summary>
    public partial class VisionResultsDisplayView : Page
    {
        public VisionResultsDisplayView()
        {
            InitializeComponent();
        }
    }
}
