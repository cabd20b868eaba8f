using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.AutoTeach;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.AutoTeach
{
    /// <summary>
    /// Interaction logic for AutoTeachView.xaml
    /// </summary>
    public partial class AutoTeachView : Page
    {
        private readonly INotificationService notificationService;

        /// <summary>
        /// The DataContext must be an AutoTeachViewModel; any other type makes this cast throw
        /// when the property is read.
        /// </summary>
        private AutoTeachViewModel ViewModel => (AutoTeachViewModel)DataContext;

        public AutoTeachView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            InitializeComponent();

            DataContextChanged += AutoTeachView_DataContextChanged;
        }

        private void AutoTeachView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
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
