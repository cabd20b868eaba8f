using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.FrameTeach
{
    /// <summary>
    /// Wizard view of the three point frame teach process; each step shows its own template. Errors the view
    /// model reports are shown through the notification service.
    /// </summary>
    public partial class ThreePointFrameTeachView : Page
    {
        private readonly INotificationService notificationService;

        public ThreePointFrameTeachView(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            InitializeComponent();
            DataContextChanged += View_DataContextChanged;
        }

        private void View_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ViewModelBase oldViewModel)
                oldViewModel.ErrorDetected -= ViewModel_ErrorDetected;
            if (e.NewValue is ViewModelBase newViewModel)
                newViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
