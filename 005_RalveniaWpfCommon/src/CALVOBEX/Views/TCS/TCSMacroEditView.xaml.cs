using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.TCS
{
    /// <summary>
    /// Macro name and command text editor; the name box takes focus once loaded.
    /// </summary>
    public partial class TCSMacroEditView : UserControl
    {
        public TCSMacroEditView()
        {
            InitializeComponent();
            Loaded += (s, e) => NameTextBox.Focus();
        }
    }
}
