/*
 * Console view code-behind that mirrors ExecutionState.ConsoleOutput into the consoleText box and
 * sends typed commands back. On each DataContext change it moves its PropertyChanged subscription
 * from the old GplContext to the new one, so only one context drives the view. A ConsoleOutput
 * change rewrites the whole text and follows the end only when the caret was already there.
 * Pressing Return in the command combo box passes its text to ExecuteConsoleCommand.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Console
{
    /// <summary>
    /// Interaction logic for UserConsoleControl.xaml
    /// </summary>
    public partial class UserConsoleControl : UserControl
    {
        private GplContext viewModel;

        public UserConsoleControl()
        {
            InitializeComponent();
            this.DataContextChanged += UserConsoleControl_DataContextChanged;
        }

        private void UserConsoleControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                // Detaching first keeps a replaced context from still updating this control.
                viewModel.ExecutionState.PropertyChanged -= ExecutionState_PropertyChanged;
            }

            viewModel = this.DataContext as GplContext;

            if (viewModel != null)
            {
                viewModel.ExecutionState.PropertyChanged += ExecutionState_PropertyChanged;
            }
        }

        private void ExecutionState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.ExecutionState.ConsoleOutput))
            {
                UpdateConsoleText();
            }
        }

        private void UpdateConsoleText()
        {
            // Only scroll to the end if the user is already at the end!

            int selectionIndex = consoleText.SelectionStart;
            int selectionLength = consoleText.SelectionLength;
            // A caret at or past the end means the user is following new output. For example, with
            // length 100 a caret at 100 keeps following, but a caret at 40 does not.
            bool scrollToEnd = selectionIndex >= consoleText.Text.Length;

            consoleText.Text = viewModel.ExecutionState.ConsoleOutput;

            if (scrollToEnd)
            {
                consoleText.SelectionStart = consoleText.Text.Length;
                consoleText.SelectionLength = 0;
                consoleText.ScrollToEnd();
            }
            else
            {
                // Hold onto the current scroll

                if (consoleText.Text.Length < selectionIndex)
                {
                    selectionIndex = consoleText.Text.Length;
                    selectionLength = 0;
                }

                consoleText.SelectionStart = selectionIndex;
                consoleText.SelectionLength = selectionLength;
            }
        }

        private void ConsoleCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            var combo = sender as ComboBox;

            if (combo == null)
            {
                return;
            }

            string command = combo.Text;

            // Only a non-empty command is executed, cleared and marked handled. An empty box lets
            // Return pass on to other handlers.
            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            viewModel.ExecutionState.ExecuteConsoleCommand(command);

            combo.Text = string.Empty;
            e.Handled = true;
        }
    }
}
