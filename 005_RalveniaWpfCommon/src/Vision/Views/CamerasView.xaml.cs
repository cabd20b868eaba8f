/*
 * Hosts the camera views and passes the result converter factory of a VisionContext data context
 * on to the embedded results grid.
 */
namespace Ralvenia.Wpf.Common.Vision.Views
{
    using Ralvenia.Wpf.Common.Vision.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CamerasView : UserControl
    {
        public CamerasView()
        {
            this.InitializeComponent();
            DataContextChanged += CamerasView_DataContextChanged;
        }

        private void CamerasView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, including null, leaves the grid's earlier Factory in place.
            if (DataContext is VisionContext vc)
            {
                this.VisionResultsGrid.Factory = vc.ResultConverterFactory;
            }
        }
    }
}
