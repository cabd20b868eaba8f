/*
 * Background command that writes the shared auto-start settings to the controller, saves the
 * parameter database to disk and then calls a notification callback. It refuses to write while
 * robot power is enabled. When AutoStart is on, it sets the execution-mode values itself instead
 * of taking them from the settings.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Robot.AutoStart
{
    public class WriteAutoStartSettingsCommand : BackgroundCommandBase
    {
        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        private readonly ConfigureAutoStartSettings settings;
        /// <summary>
        /// Called on each can-execute check; a true result blocks this command.
        /// </summary>
        private readonly Func<bool> isBusyHelper;
        private readonly Action writeNotification;

        #endregion

        #region Constructor

        public WriteAutoStartSettingsCommand(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber, ConfigureAutoStartSettings settings,
            Func<bool> isBusyHelper, Action writeNotification)
            : base(logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            this.settings = settings;
            this.isBusyHelper = isBusyHelper;
            this.writeNotification = writeNotification;
        }

        #endregion

        #region Command Implementation

        protected override bool OnCanExecute()
        {
            bool isBusy = this.isBusyHelper.Invoke();

            // Both conditions must hold: the owner must not be busy, and the controller must be
            // active.
            return !isBusy && this.controllerHelper.IsActive;
        }

        protected override void OnExecute()
        {
            // Checked before any value is written, so a refusal leaves the controller untouched;
            // the exception text is the translation of CannotWriteValueWhenPowerOn.
            if (this.controllerHelper.OperationInfo.IsPowerEnabled)
            {
                string errorText = this.languageService.GetLanguageText(ControllerError.CannotWriteValueWhenPowerOn);

                throw new ApplicationException(errorText);
            }

            this.controllerHelper.OperationInfo.AutoPowerOnAtStartup = this.settings.AutoPowerOnAtStartup;
            this.controllerHelper.OperationInfo.AutoHomeAtStartup = this.settings.AutoHomeAtStartup;
            this.controllerHelper.OperationInfo.AutoStart = this.settings.AutoStart;
            this.controllerHelper.OperationInfo.AutoStartProject = this.settings.AutoStartProject;

            // Example: with AutoStart true and a different ExecutionMode in the settings, the
            // controller still receives Gpl and true. The settings object keeps its own values
            // until the next read.
            if (this.settings.AutoStart)
            {
                this.controllerHelper.OperationInfo.ExecutionMode = AutoExecutionMode.Gpl;
                this.controllerHelper.OperationInfo.AutoStartAutoExecutionMode = true;
            }
            else
            {
                this.controllerHelper.OperationInfo.ExecutionMode = this.settings.ExecutionMode;
                this.controllerHelper.OperationInfo.AutoStartAutoExecutionMode = this.settings.AutoStartAutoExecutionMode;
            }

            // The values set above reach disk only through this save. It runs after all the
            // assignments, so one save covers them all.
            this.controllerHelper.SaveParameterDatabase(ParameterSaveOperation.WriteToDisk);

            // Called only if every step above returned normally; an exception from any write or
            // from the save skips it.
            this.writeNotification.Invoke();
        }

        #endregion
    }
}
