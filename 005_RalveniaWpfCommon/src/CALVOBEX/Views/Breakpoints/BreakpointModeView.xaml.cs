using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Breakpoints
{
    /// <summary>
    /// Breakpoint mode and custom error code editor; all logic sits in the view model.
    /// </summary>
    public partial class BreakpointModeView : UserControl
    {
        public BreakpointModeView()
        {
            InitializeComponent();
        }
    }
}
