using System;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.TemplateTrain
{
    /// <summary>
    /// Interaction logic for ObjectFinderTemplateTrainView.xaml
    /// </summary>
    public partial class ObjectFinderTemplateTrainView : Page
    {
        private readonly INotificationService notificationService;

        public ObjectFinderTemplateTrainView(INotificationService notificationService)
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
        private ObjectFinderTemplateTrainViewModel ViewModel => (ObjectFinderTemplateTrainViewModel)this.DataContext;

        private void ViewModel_ErrorDetected(Exception ex)
        {
            this.notificationService.DisplayError(ex, true);
        }
    }
}
