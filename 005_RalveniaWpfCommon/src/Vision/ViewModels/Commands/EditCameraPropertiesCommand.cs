namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Windows;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Helpers;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the edit camera properties command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.BackgroundCommandBase" />
    public class EditCameraPropertiesCommand : BackgroundCommandBase
    {
        /// <summary>
        /// The vision prompt service
        /// </summary>
        private readonly IVisionPromptService visionPromptService;

        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The source of whether the software is busy running.
        /// </summary>
        private readonly IWorkingSource workSource;

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditCameraPropertiesCommand"/> class.
        /// </summary>
        /// <param name="logService">The logging service</param>
        /// <param name="visionPromptService">The vision prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The work source.</param>
        public EditCameraPropertiesCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource) : base(logService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
        }

        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return this.IsConnected && this.workSource.IsRunning == false;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // Stays null unless the scan callback runs, so a scan that never answers within the
            // waits leaves it null and no dialog is shown.
            ScanCamera[] cameras = null;

            Action<ScanCamera[]> callback = cams => cameras = cams;
            // The scan reports its result through the callback, so this method blocks below on the
            // background thread rather than on the UI thread.
            this.communicationService.ScanForCameras(callback);

            // Each wait is capped at 15 * 1000 = 15000 ms, so in the worst case the command can
            // take about 30 seconds before the UI step runs.
            this.WaitCondition(() => this.communicationService.IsRunning == false, 15 * 1000);
            // Waiting for the service to go idle does not prove the callback has run; this second
            // wait covers the case where the result arrives after the service stops.
            this.WaitCondition(() => cameras != null, 15 * 1000);

            Action action = () => this.ShowEditPropertiesUI(cameras);
            // The dialogs must be shown on the UI thread, so the rest of the work is queued to the
            // dispatcher instead of running on the background thread.
            Application.Current.Dispatcher.SafeBeginInvoke(action);
        }

        /// <summary>
        /// Shows the edit camera properties UI.
        /// </summary>
        /// <param name="cameras">The cameras.</param>
        private void ShowEditPropertiesUI(ScanCamera[] cameras)
        {
            // A null array here means the scan timed out or never answered; nothing is shown and
            // can-execute is not refreshed in that case.
            if (cameras == null)
            {
                return;
            }

            // Cameras are only sent back when the operator both accepts the edit dialog and
            // confirms the update; declining either leaves the engine configuration unchanged.
            if (this.visionPromptService.ShowEditCameraPropertiesUI(cameras))
            {
                if (this.visionPromptService.ConfirmVisionCameraConfigurationUpdate())
                {
                    this.communicationService.UpdateCameras(cameras);
                }
            }

            // Raised after the dialog closes so bound controls re-query connection and busy state,
            // which may have changed during the scan.
            this.RaiseCanExecuteChanged();
        }
    }
}
