/*
 * Routes calibration view-model errors to the user. When the page's data context changes to a
 * calibration view model, the page subscribes to that model's ErrorDetected event. It then passes
 * each reported exception to the injected notification service for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Calibration;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Calibration
{
    public partial class CalibrationManagerView : Page
    {
        private readonly INotificationService notificationService;

        /// <summary>
        /// A null DataContext yields null, which the handler below skips; a DataContext of any
        /// other type throws InvalidCastException.
        /// </summary>
        private CalibrationManagerViewModel ViewModel => (CalibrationManagerViewModel) DataContext;

        public CalibrationManagerView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();
            DataContextChanged += CalibrationManagerView_DataContextChanged;
        }

        private void CalibrationManagerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
