using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Watch
{
    /// <summary>
    /// Watch expression picker; the expression box takes focus once loaded.
    /// </summary>
    public partial class SelectWatchExpressionView : UserControl
    {
        public SelectWatchExpressionView()
        {
            InitializeComponent();
            Loaded += (s, e) => ExpressionTextBox.Focus();
        }
    }
}
