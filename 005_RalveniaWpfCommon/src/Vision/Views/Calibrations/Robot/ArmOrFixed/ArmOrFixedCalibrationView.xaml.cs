/*
 * Hosts the arm-or-fixed calibration page and routes its view model's errors to the user. Each
 * time the page's DataContext changes, the page subscribes to the new view model's ErrorDetected
 * event. Every exception that event reports is then shown through the notification service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Vision.Views.Calibrations.Robot.ArmOrFixed
{
    /// <summary>
    /// Interaction logic for ArmOrFixedCalibrationView.xaml
    /// </summary>
    public partial class ArmOrFixedCalibrationView : Page
    {
        /// <summary>
        /// The cast throws InvalidCastException if DataContext holds another type; a null
        /// DataContext yields null.
        /// </summary>
        private ArmOrFixedCalibrationViewModel ViewModel => (ArmOrFixedCalibrationViewModel)DataContext;

        #region Services
        private readonly INotificationService notificationService;
        #endregion

        public ArmOrFixedCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();

            // The subscription is made on each DataContext change, so whichever view model is
            // assigned gets its errors forwarded.
            DataContextChanged += ArmOrFixedCalibrationView_DataContextChanged;
        }

        #region ArmOrFixedCalibrationView_DataContextChanged [Handled]
        private void ArmOrFixedCalibrationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips subscribing when DataContext has been cleared to null.
            if (ViewModel != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }
        #endregion

        #region ViewModel_ErrorDetected [Handled]
        /// <summary>
        /// When error is detected by ViewModel, display an error notification
        /// </summary>
        /// <param name="ex"></param>
        private void ViewModel_ErrorDetected(Exception ex)
        {
            // The flag argument is passed through as given to the notification service.
            notificationService.DisplayError(ex, true);
        }
        #endregion
    }
}
