/*
 * Code-behind for a WPF page that subscribes to the ErrorDetected event of its
 * StereoscopicCalibrationViewModel each time the DataContext changes and hands every reported
 * exception to the injected notification service for display.
 */
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Stereoscopic;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Stereoscopic
{
    /// <summary>
    /// Interaction logic for StereoscopicCalibrationView.xaml
    /// </summary>
    public partial class StereoscopicCalibrationView : Page
    {
        private readonly INotificationService notificationService;
        /// <summary>
        /// Reads DataContext on each use; null passes through the cast as null, but an object of
        /// another type makes the cast throw.
        /// </summary>
        private StereoscopicCalibrationViewModel ViewModel => (StereoscopicCalibrationViewModel)DataContext;

        public StereoscopicCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();
            
            // Subscribing here, after InitializeComponent, means only DataContext assignments made
            // later reach the handler below.
            DataContextChanged += StereoscopicCalibrationView_DataContextChanged;            
        }

        private void StereoscopicCalibrationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When DataContext is cleared to null, nothing is subscribed.
            if (ViewModel != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
