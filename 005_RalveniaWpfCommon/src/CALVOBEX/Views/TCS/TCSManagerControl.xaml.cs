using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.TCS
{
    /// <summary>
    /// The TCS terminal: its output, command line, macros and custom commands, with the TCS
    /// commands; all logic sits in the TCS manager and the commands.
    /// </summary>
    public partial class TCSManagerControl : UserControl
    {
        public TCSManagerControl()
        {
            InitializeComponent();
        }
    }
}
