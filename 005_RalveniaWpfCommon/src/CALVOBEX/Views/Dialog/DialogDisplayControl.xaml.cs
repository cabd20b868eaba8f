/*
 * Shows dialog content from the GplContext's DialogManager as HTML in a browser control and
 * returns the chosen button's response. Switching DataContext disables the old manager and
 * detaches its Properties listener, then attaches to and enables the new one and redraws at once.
 * Later Title changes reach UpdateMessage through the Dispatcher. A button click passes the
 * Response of the DialogButton bound to that button to Respond.
 */
using Ralvenia.Common.Communication.Managers.Dialog;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Dialog
{
    /// <summary>
    /// Interaction logic for DialogDisplayControl.xaml
    /// </summary>
    public partial class DialogDisplayControl : UserControl
    {
        private GplContext viewModel;

        public DialogDisplayControl()
        {
            InitializeComponent();

            this.DataContextChanged += DialogDisplayControl_DataContextChanged;
        }

        private void DialogDisplayControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null)
            {
                // The old manager is disabled while this control still listens to it. The new one
                // is enabled only after its listener is attached, so a Title change raised by
                // Enable is not missed.
                viewModel.DialogManager.Disable();
                viewModel.DialogManager.Properties.PropertyChanged -= Properties_PropertyChanged;
            }

            viewModel = this.DataContext as GplContext;

            if (viewModel != null)
            {
                viewModel.DialogManager.Properties.PropertyChanged += Properties_PropertyChanged;
                viewModel.DialogManager.Enable();
            }

            // This runs even when the new context is null; UpdateMessage then returns without
            // touching the browser, leaving it as it was.
            UpdateMessage();
        }

        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.DialogManager.Title))
            {
                Action clearControl = () => UpdateMessage();
                this.Dispatcher.SafeBeginInvoke(clearControl);
            }
        }

        private void UpdateMessage()
        {
            var model = viewModel;

            if (model == null)
            {
                return;
            }

            var data = model.DialogManager.Title;

            // An empty or null Title hides the browser instead of navigating to an empty page.
            if (string.IsNullOrEmpty(data))
            {
                browser.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                browser.Visibility = System.Windows.Visibility.Visible;
                browser.NavigateToString(data);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var model = viewModel;

            if (model == null)
            {
                return;
            }

            var button = sender as Button;

            if (button == null)
            {
                return;
            }

            var response = button.DataContext as DialogButton;

            if (response == null)
            {
                return;
            }

            model.DialogManager.Respond(response.Response);
        }
    }
}
