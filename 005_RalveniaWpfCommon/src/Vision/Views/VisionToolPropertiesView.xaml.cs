using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views
{
    /// <summary>
    /// The properties of the selected vision tool, each shown by the template the selected
    /// property template selector names, with the commands for the selected tool.
    /// </summary>
    public partial class VisionToolPropertiesView : UserControl
    {
        public VisionToolPropertiesView()
        {
            InitializeComponent();
        }
    }
}
