using System;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Teach
{
    /// <summary>
    /// Interaction logic for OffsetTeachCalibrationView.xaml
    /// </summary>
    public partial class OffsetTeachCalibrationView : Page
    {
        private readonly INotificationService notificationService;

        public OffsetTeachCalibrationView(INotificationService notificationService)
        {
            this.notificationService = notificationService;
            this.InitializeComponent();
            // Each DataContext change subscribes to the view model now set, so its errors are shown.
            this.DataContextChanged += (sender, e) =>
            {
                // A null DataContext subscribes nothing.
                if (this.ViewModel != null)
                    this.ViewModel.ErrorDetected += this.ViewModel_ErrorDetected;
            };
        }

        /// <summary>
        /// A DataContext of any other type makes this cast throw InvalidCastException, including
        /// from the DataContextChanged handler.
        /// </summary>
        private OffsetTeachCalibrationViewModel ViewModel => (OffsetTeachCalibrationViewModel)this.DataContext;

        private void ViewModel_ErrorDetected(Exception ex)
        {
            this.notificationService.DisplayError(ex, true);
        }
    }
}
