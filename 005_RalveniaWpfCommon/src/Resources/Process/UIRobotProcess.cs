/*
 * Extends the step process with a jog pendant window that drives the robot through an IJogDriver.
 * The pendant command opens at most one window at a time and focuses it if it is already open.
 * Closing comes from two directions, the pendant view model's Close callback or the user closing
 * the window, and both end in one cleanup that forgets the window and disposes its view model.
 * Disposing the process also closes any open pendant.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Vision.ViewModels.Pendant;
using Ralvenia.Wpf.Common.Vision.Views.Pendant;
using System.Windows;

namespace Ralvenia.Wpf.Common.Resources.Process
{
    internal class UIRobotProcess : UIProcess
    {
        #region Private Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;

        private readonly IJogDriver jogDriver;

        private readonly ControllerHelper controllerHelper;

        private Window pendantWindow;
        private PendantViewModel pendantViewModel;

        #endregion Private Fields

        #region Public Properties

        public DelegateCommand PendantCommand { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public UIRobotProcess(ILanguageService languageService, ILogService logService, INotificationService notificationService, ControllerHelper controllerHelper) :
            this(languageService, logService, notificationService, new JogControllerDriver(languageService, controllerHelper), controllerHelper)
        {
        }

        public UIRobotProcess(ILanguageService languageService, ILogService logService, INotificationService notificationService, IJogDriver jogDriver, ControllerHelper controllerHelper) :
            base(languageService, logService, notificationService)
        {
            this.languageService = languageService;
            this.logService = logService;

            this.jogDriver = jogDriver;

            this.controllerHelper = controllerHelper;

            InitializeCommands();
        }

        #endregion Public Constructors

        #region Private Methods

        private void InitializeCommands()
        {
            PendantCommand = new DelegateCommand(OnPendant);
        }

        private void OnPendant()
        {
            if (pendantWindow != null)
            {
                pendantWindow.Focus();
            }
            else
            {
                CreatePendantDisplay(jogDriver, controllerHelper, out Window window, out PendantViewModel viewModel);
                pendantWindow = window;
                pendantViewModel = viewModel;
                // A close requested by the view model must also close the window, so it passes
                // false.
                pendantViewModel.Close = () => ClosePendantDisplay(false);

                // The window is already closing here, so true skips calling Close again and only
                // does the cleanup.
                pendantWindow.Closed += (o, e) => ClosePendantDisplay(true);
                pendantWindow.Show();
            }
        }

        private void CreatePendantDisplay(IJogDriver jogDriver, ControllerHelper controller, out Window window, out PendantViewModel viewModel)
        {
            viewModel = new PendantViewModel(languageService, logService, jogDriver, controller);

            PendantView view = new PendantView
            {
                DataContext = viewModel
            };

            // Fixed 400 by 650 size without resizing, kept out of the taskbar, and centered over
            // the window returned by WindowUtils.GetActiveWindow, which becomes its owner.
            window = new Window
            {
                Content = view,
                Height = 650,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_PendantView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };
        }

        private void ClosePendantDisplay(bool isClosing)
        {
            if (!isClosing)
            {
                // If the Closed handler runs during this call, it performs the cleanup first, and
                // the null checks below keep the view model from being disposed twice.
                pendantWindow?.Close();
            }

            pendantWindow = null;
            pendantViewModel?.Dispose();
            pendantViewModel = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Does nothing to the pendant when none is open, because each cleanup step checks for
            // null.
            ClosePendantDisplay(false);

            base.Dispose(disposing);
        }

        #endregion Private Methods
    }
}
