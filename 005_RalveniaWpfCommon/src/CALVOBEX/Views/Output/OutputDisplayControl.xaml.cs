/*
 * Output pane code-behind that copies ExecutionState.OutputHelper.GplOutput into outputText and
 * lets the user copy the selection. A DataContext change moves the PropertyChanged subscription
 * from the old GplContext's OutputHelper to the new one. It also queues a first refresh through
 * the Dispatcher, so text already present is shown without waiting for a change. Each GplOutput
 * change replaces the full text while keeping the caret, or following the end, the same way the
 * console pane does.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Output
{
    /// <summary>
    /// Interaction logic for OutputDisplayControl.xaml
    /// </summary>
    public partial class OutputDisplayControl : UserControl
    {
        private GplContext viewModel;

        public OutputDisplayControl()
        {
            InitializeComponent();
            this.DataContextChanged += OutputDisplayControl_DataContextChanged;
        }

        private void OutputDisplayControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.ExecutionState.OutputHelper.PropertyChanged -= OutputHelper_PropertyChanged;
            }

            viewModel = this.DataContext as GplContext;

            if (viewModel != null)
            {
                viewModel.ExecutionState.OutputHelper.PropertyChanged += OutputHelper_PropertyChanged;

                Action updateText = () => UpdateOutputText();

                this.Dispatcher.SafeBeginInvoke(updateText);
            }
        }

        private void OutputHelper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.ExecutionState.OutputHelper.GplOutput))
            {
                UpdateOutputText();
            }
        }

        private void UpdateOutputText()
        {
            var model = viewModel;

            // A queued refresh can run after the DataContext was cleared, so a null context just
            // returns.
            if (model == null)
            {
                return;
            }

            // Only scroll to the end if the user is already at the end!

            int selectionIndex = outputText.SelectionStart;
            int selectionLength = outputText.SelectionLength;
            // Following the end is chosen when the caret is at or beyond the old text's length,
            // for example a caret at 250 in 250 characters.
            bool scrollToEnd = selectionIndex >= outputText.Text.Length;

            outputText.Text = model.ExecutionState.OutputHelper.GplOutput;

            if (scrollToEnd)
            {
                outputText.SelectionStart = outputText.Text.Length;
                outputText.SelectionLength = 0;
                outputText.ScrollToEnd();
            }
            else
            {
                // Hold onto the current scroll

                if (outputText.Text.Length < selectionIndex)
                {
                    selectionIndex = outputText.Text.Length;
                    selectionLength = 0;
                }

                outputText.SelectionStart = selectionIndex;
                outputText.SelectionLength = selectionLength;
            }
        }

        private void CopySelectedOutput_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string selectedText = outputText.SelectedText;

            if (!string.IsNullOrEmpty(selectedText))
            {
                try
                {
                    Clipboard.SetText(selectedText);
                }
                catch { }
            }
        }

        private void outputText_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The copy entry is enabled only while some text is selected, and this is checked each
            // time the menu opens.
            contextMenuCopySelectedOutput.IsEnabled = !string.IsNullOrEmpty(outputText.SelectedText);
        }
    }
}
