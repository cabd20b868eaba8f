using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot
{
    /// <summary>
    /// Provides the base functionality for computing the Robot Vision Calibration. This is abstract.
    /// </summary>
    internal abstract class CalibrationAutoCommandBase : BackgroundCommandBase
    {
        /// <summary>
        /// Runs one automatic calibration in the background, collecting script messages and
        /// progress from the robot connection.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly INotificationService notificationService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly AutomaticStringBuffer messageLog;
        private bool isCalibrated;
        private int progressLevel;

        /// <summary>
        /// Gets or sets a flag indicating that the calibration process should be aborted.
        /// </summary>
        public bool AbortCalibration { get; set; }

        /// <summary>
        /// Gets a flag indicating that a calibration has been performed successfully.
        /// </summary>
        public bool IsCalibrated
        {
            get => this.isCalibrated;
            protected set
            {
                if (this.isCalibrated != value)
                {
                    this.isCalibrated = value;
                    this.OnPropertyChanged(nameof(this.IsCalibrated));
                }
            }
        }

        /// <summary>
        /// Gets the text of the message log.
        /// </summary>
        public string MessageLog
        {
            get => this.messageLog.ToString();
        }

        /// <summary>
        /// Gets a flag indicating the progress level of the process. This value is a value between 0 and 100 indicating how complete the process is.
        /// </summary>
        public int ProgressLevel
        {
            get => this.progressLevel;
            protected set
            {
                if (this.progressLevel != value)
                {
                    this.progressLevel = value;
                    this.OnPropertyChanged(nameof(this.ProgressLevel));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationAutoCommandBase"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="languageService">The language service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot comm service.</param>
        public CalibrationAutoCommandBase(ILogService logService, ILanguageService languageService, INotificationService notificationService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService)
            : base(logService)
        {
            this.languageService = languageService;
            this.notificationService = notificationService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // Subscribed for the object's whole life, so messages and progress arrive even outside
            // a run.
            this.robotCommService.OutputGplEvent += this.RobotCommService_OutputGplEvent;
            this.messageLog = new AutomaticStringBuffer(true);
            this.IsCalibrated = false;
        }

        protected abstract void DoCalibration();

        /// <summary>
        /// Determines whether this instance can execute.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        protected override bool OnCanExecute()
        {
            // Both the vision engine and the robot must be connected, and a second run cannot
            // start while one is in progress.
            return this.communicationService.IsConnected && this.robotCommService.IsConnected && !this.IsRunning;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        protected override void OnExecute()
        {
            // Flags are cleared before each run so an earlier abort or success does not carry
            // over.
            this.IsCalibrated = false;
            this.ProgressLevel = 0;
            this.AbortCalibration = false;
            // Subscribed only for the run; any robot error sets AbortCalibration, which the
            // calibration loop checks between moves.
            this.robotCommService.ErrorDetected += this.RobotCommService_ErrorDetected;
            try
            {
                this.DoCalibration();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing target, is shown to the user and resets
                // progress instead of escaping the background command.
                this.notificationService.DisplayError(ex, true);
                this.ProgressLevel = 0;
            }
            finally
            {
                // Unsubscribed in finally so a failed run does not leave a second handler attached
                // on the next run.
                this.robotCommService.ErrorDetected -= this.RobotCommService_ErrorDetected;
                if (this.AbortCalibration)
                {
                    this.ProgressLevel = 0;
                }
            }
        }

        /// <summary>
        /// Posts the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clearAll">if set to <c>true</c> [clear all].</param>
        protected void PostMessage(string message, bool clearAll = false)
        {
            if (clearAll)
            {
                // clearAll starts a new log, used at the start of each run.
                this.messageLog.Clear();
            }

            this.messageLog.AddLine(message);
            this.OnPropertyChanged(nameof(this.MessageLog));
        }

        /// <summary>
        /// Updates the progress level from the given message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void UpdateProgressDisplay(string message)
        {
            // Non-numeric progress text is ignored and the last level is kept.
            if (!int.TryParse(message, out var iLevel))
            {
                return;
            }

            this.ProgressLevel = iLevel;
        }

        /// <summary>
        /// Gets a translated string for use in log messages.
        /// </summary>
        /// <param name="key">The string resource key.</param>
        /// <returns>The translated key string.</returns>
        protected string Translate(string key)
        {
            return this.languageService.GetLanguageText(key);
        }

        private void RobotCommService_OutputGplEvent(string text)
        {
            // Lines prefixed "[S]" are status text for the log; "[PI]" lines carry a progress
            // number. Other lines are dropped.
            if (text.StartsWith("[S]"))
            {
                text = text.Substring("[S]".Length);
                this.PostMessage(text, false);
            }
                
            if (text.StartsWith("[PI]"))
            {
                text = text.Substring("[PI]".Length);
                this.UpdateProgressDisplay(text);
            }
        }

        /// <summary>
        /// Handles the ErrorDetected event of the RobotCommService control.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void RobotCommService_ErrorDetected(Exception obj)
        {
            this.AbortCalibration = true;
        }
    }
}
