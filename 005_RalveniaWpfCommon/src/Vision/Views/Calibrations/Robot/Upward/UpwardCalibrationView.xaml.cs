using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Vision.Views.Calibrations.Robot.Upward
{
    /// <summary>
    /// Interaction logic for UpwardCalibrationView.xaml
    /// </summary>
    public partial class UpwardCalibrationView : Page
    {
        /// <summary>
        /// The DataContext must be an UpwardCalibrationViewModel; any other type makes this cast
        /// throw when the property is read.
        /// </summary>
        private UpwardCalibrationViewModel ViewModel => (UpwardCalibrationViewModel)DataContext;

        private readonly INotificationService notificationService;

        /// <summary>
        /// Errors raised by the view model are shown through this service.
        /// </summary>
        public UpwardCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();

            DataContextChanged += UpwardCalibrationView_DataContextChanged;
        }

        private void UpwardCalibrationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        /// <summary>
        /// When error is detected by ViewModel, display an error notification
        /// </summary>
        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
