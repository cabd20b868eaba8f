using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Applications.Views.ObjectFinder
{
    public partial class ObjectFinderView : Page
    {
        /// <summary>
        /// Used to show errors that the view model raises while this page is open.
        /// </summary>
        private readonly INotificationService notificationService;

        /// <summary>
        /// Throws if DataContext is null or not an ObjectFinderViewModel.
        /// </summary>
        private ObjectFinderViewModel ViewModel => (ObjectFinderViewModel)DataContext;

        public ObjectFinderView(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            InitializeComponent();
            DataContextChanged += ObjectFinderView_DataContextChanged;
        }

        private void ObjectFinderView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This handler runs on every DataContext change, including a change to null, which
            // is skipped. Handlers added to an earlier view model are never removed.
            if (e.NewValue != null)
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
