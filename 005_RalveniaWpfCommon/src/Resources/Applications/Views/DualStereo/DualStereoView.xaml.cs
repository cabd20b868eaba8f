/*
 * Forwards error events from the page's DualStereoViewModel data context to the notification
 * service, moving the subscription from the old view model to the new one each time the data
 * context changes.
 */
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Applications.Views.DualStereo
{
    public partial class DualStereoView : Page
    {

        private readonly INotificationService notificationService;
        /// <summary>
        /// A non-null data context of any other type makes this cast throw.
        /// </summary>
        private DualStereoViewModel ViewModel => (DualStereoViewModel)DataContext;

        public DualStereoView(
            INotificationService notificationService
            )
        {
            this.notificationService = notificationService;
            InitializeComponent();

            DataContextChanged += DualStereoView_DataContextChanged;
        }

        private void DualStereoView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching first stops a replaced view model from still raising notifications through
            // this page.
            if (e.OldValue is DualStereoViewModel oldViewModel)
                oldViewModel.ErrorDetected -= ViewModel_ErrorDetected;
            // A cleared context leaves nothing to attach to.
            if (DataContext == null)
                return;
            ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
