using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Conditionals
{
    /// <summary>
    /// Condition operand editor; all logic sits in the view model.
    /// </summary>
    public partial class ConditionalItemView : UserControl
    {
        public ConditionalItemView()
        {
            InitializeComponent();
        }
    }
}
