/*
 * Code-behind for a WPF page that routes errors raised by its LocateCalibrationViewModel to the
 * injected notification service, subscribing to the view model's ErrorDetected event whenever the
 * page's DataContext changes.
 */
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Locate
{
    /// <summary>
    /// Interaction logic for LocateCalibrationView.xaml
    /// </summary>
    public partial class LocateCalibrationView : Page
    {
        private readonly INotificationService notificationService;
        /// <summary>
        /// Casts DataContext on every access: a null DataContext gives null, while a DataContext of
        /// any other type throws InvalidCastException.
        /// </summary>
        private LocateCalibrationViewModel ViewModel => (LocateCalibrationViewModel)DataContext;

        public LocateCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();

            // The handler is attached after construction, so a view model must be assigned as
            // DataContext after this point to get its ErrorDetected event subscribed.
            DataContextChanged += LocateCalibrationView_DataContextChanged;
        }

        private void LocateCalibrationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The null check covers a DataContext being cleared.
            if (ViewModel != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
