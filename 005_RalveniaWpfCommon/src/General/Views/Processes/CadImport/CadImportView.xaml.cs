/*
 * Shows errors raised by the CAD import view model through the injected notification service.
 * Whenever DataContext changes, the view subscribes to the new view model's ErrorDetected event.
 * Each exception reported there is passed to DisplayError.
 */
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport;
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps;
using Microsoft.Win32;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace Ralvenia.Wpf.Common.General.Views.Processes.CadImport
{
    /// <summary>
    /// View of cad import process.
    /// </summary>
    public partial class CadImportView : Page
    {
        private readonly INotificationService notificationService;
        /// <summary>
        /// A hard cast: a DataContext of another type throws, while a null DataContext yields null
        /// and the caller returns early.
        /// </summary>
        private CadImportViewModel ViewModel => (CadImportViewModel) this.DataContext;

        public CadImportView(INotificationService notificationService)
        {
            this.notificationService = notificationService;

            InitializeComponent();
            this.DataContextChanged += CadImportView_DataContextChanged;
        }

        private void CadImportView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.ErrorDetected += ViewModel_ErrorDetected;
        }

        private void ViewModel_ErrorDetected(Exception ex)
        {
            this.notificationService.DisplayError(ex, true);
        }

    }
}
