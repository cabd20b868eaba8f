/*
 * Code-behind for configuring a statement instance. Each argument's buttons act on the input
 * argument item bound as the button's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Configure
{
    /// <summary>
    /// Interaction logic for ConfigureStatementInstanceView.xaml
    /// </summary>
    public partial class ConfigureStatementInstanceView : Page
    {
        public ConfigureStatementInstanceView()
        {
            InitializeComponent();
        }

        private void ReferenceSelectButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from elements whose DataContext is not an input argument item are ignored.
            InputArgumentInstanceItemCore item = GetItem(sender);

            item?.SelectReference();
        }

        private void EditorContextSelectButton_Click(object sender, RoutedEventArgs e)
        {
            InputArgumentInstanceItemCore item = GetItem(sender);

            item?.SelectFromEditorContext();
        }

        /// <summary>
        /// Returns null for a sender that is not a FrameworkElement or whose DataContext is of
        /// another type, so both handlers can use a null-conditional call.
        /// </summary>
        private InputArgumentInstanceItemCore GetItem (object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return null;
            }

            return element.DataContext as InputArgumentInstanceItemCore;
        }
    }
}
