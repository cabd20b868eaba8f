using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.CadImport;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.CadImport
{

    /// <summary>
    /// Interaction logic for CadImportView.xaml
    /// </summary>
    public partial class CadImportView : Page
    {
        readonly INotificationService notificationService;

        /// <summary>
        /// Exposes the data context class as a properly typed element
        /// </summary>
        private CadImportViewModel ViewModel
        {
            // This is a direct cast, so a DataContext of another type throws instead of giving
            // null.
            get { return (CadImportViewModel)this.DataContext; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CadImportView(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            this.InitializeComponent();
            this.DataContextChanged += CadImportView_DataContextChanged;
        }

        /// <summary>
        /// Indicates that the view model has changed
        /// </summary>
        private void CadImportView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous view model is unsubscribed, and only a new value of the expected type
            // is subscribed, so a null or other DataContext is ignored.
            var oldViewModel = e.OldValue as CadImportViewModel;
            if (oldViewModel != null)
                oldViewModel.ErrorDetected -= ViewModel_ErrorDetected;
            var newViewModel = e.NewValue as CadImportViewModel;
            if (newViewModel != null)
                newViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        /// <summary>
        /// Manages the error raising in the view model
        /// </summary>
        private void ViewModel_ErrorDetected(System.Exception ex)
        {
            // Every error raised by the view model is passed to the notification service for
            // display.
            notificationService.DisplayError(ex, true);
        }
    }
}
