/*
 * Code-behind for a calibration page that passes errors raised by its view model to the
 * notification service given at construction. Each time the data context changes, the page
 * subscribes to the view model's ErrorDetected event, and each reported exception is shown through
 * DisplayError.
 */
using System.Windows.Controls;

using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Classifier
{
    using System;

    using Ralvenia.Wpf.Common.Resources.Services.Notification;

    /// <summary>
    /// Interaction logic for ClassifierCalibrationView.xaml
    /// </summary>
    public partial class ClassifierCalibrationView : Page
    {
        private readonly INotificationService notificationService;

        public ClassifierCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            this.InitializeComponent();

            this.DataContextChanged += (sender, e) =>
            {
                if (this.ViewModel != null)
                    this.ViewModel.ErrorDetected += this.ViewModel_ErrorDetected;
            };
        }

        /// <summary>
        /// This is a direct cast, so a DataContext of any other type throws InvalidCastException
        /// instead of giving null.
        /// </summary>
        private ClassifierCalibrationViewModel ViewModel => (ClassifierCalibrationViewModel)this.DataContext;

        private void ViewModel_ErrorDetected(Exception ex)
        {
            this.notificationService.DisplayError(ex, true);

        }
    }
}
