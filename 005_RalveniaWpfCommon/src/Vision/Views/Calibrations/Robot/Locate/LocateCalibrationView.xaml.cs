/*
 * Hosts the locate calibration page and surfaces its view model's errors as notifications. On each
 * DataContext change the page subscribes to the new view model's ErrorDetected event. Each
 * exception raised there is passed to the notification service for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate;
using Point = System.Windows.Point;

using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Vision.Views.Calibrations.Robot.Locate
{
    /// <summary>
    /// Interaction logic for LocateCalibrationView.xaml
    /// </summary>
    public partial class LocateCalibrationView : Page
    {
        /// <summary>
        /// The cast throws InvalidCastException when DataContext holds anything other than a
        /// LocateCalibrationViewModel.
        /// </summary>
        private LocateCalibrationViewModel ViewModel => (LocateCalibrationViewModel)DataContext;

        #region Services
        private readonly INotificationService notificationService;
        #endregion

        public LocateCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();

            DataContextChanged += LocateCalibrationView_DataContextChanged;
        }

        #region LocateCalibrationView_DataContextChanged [Handled]
        private void LocateCalibrationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Expects the new DataContext to be a non-null LocateCalibrationViewModel, because the
            // handler is attached straight to it.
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
            notificationService.DisplayError(ex, true);
        }
        #endregion
    }
}
