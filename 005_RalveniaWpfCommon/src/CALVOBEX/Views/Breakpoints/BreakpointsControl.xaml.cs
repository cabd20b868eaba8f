using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Breakpoints
{
    /// <summary>
    /// The breakpoints of the execution state and the breakpoint commands; all logic sits in the
    /// view model.
    /// </summary>
    public partial class BreakpointsControl : UserControl
    {
        public BreakpointsControl()
        {
            InitializeComponent();
        }
    }
}
