using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.PickPlace;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Applications.Views.PickPlace
{
    public partial class PickPlaceView : Page
    {
        /// <summary>
        /// Used to show errors that the view model raises while this page is open.
        /// </summary>
        private readonly INotificationService notificationService;

        /// <summary>
        /// Throws if DataContext is null or not a PickPlaceViewModel.
        /// </summary>
        private PickPlaceViewModel ViewModel => (PickPlaceViewModel)DataContext;

        public PickPlaceView(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            InitializeComponent();
            DataContextChanged += PickPlaceView_DataContextChanged;
        }

        private void PickPlaceView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This handler runs on every DataContext change, including a change to null, which
            // is skipped. Handlers added to an earlier view model are never removed.
            if (ViewModel != null)
            {
                ViewModel.ErrorDetected += ViewModel_ErrorDetected;
            }
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }
    }
}
