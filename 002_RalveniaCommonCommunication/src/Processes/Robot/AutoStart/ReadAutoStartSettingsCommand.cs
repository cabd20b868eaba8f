/*
 * Background command that copies seven auto-start values from the controller's OperationInfo into
 * the shared settings object, one property at a time.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Robot.AutoStart
{
    public class ReadAutoStartSettingsCommand : BackgroundCommandBase
    {
        #region Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        private readonly ConfigureAutoStartSettings settings;

        #endregion

        #region Constructor

        public ReadAutoStartSettingsCommand(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, int robotNumber, ConfigureAutoStartSettings settings)
            : base(logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            this.settings = settings;
        }

        #endregion

        #region Command Implementation

        protected override bool OnCanExecute()
        {
            // Runs only while the controller is active. Unlike the write command it has no busy
            // check, so a read can start while a write is running.
            return this.controllerHelper.IsActive;
        }

        protected override void OnExecute()
        {
            // Each value goes through a settings setter, so observers see the values change one at
            // a time. If a read throws partway through, the earlier properties keep their new
            // values and the later ones keep their old values.
            this.settings.AutoStartProject = this.controllerHelper.OperationInfo.AutoStartProject;
            this.settings.AutoHomeAtStartup = this.controllerHelper.OperationInfo.AutoHomeAtStartup;
            this.settings.AutoStart = this.controllerHelper.OperationInfo.AutoStart;
            this.settings.AutoPowerOnAtStartup = this.controllerHelper.OperationInfo.AutoPowerOnAtStartup;
            this.settings.AutoStartAutoExecutionMode = this.controllerHelper.OperationInfo.AutoStartAutoExecutionMode;
            this.settings.ExecutionMode = this.controllerHelper.OperationInfo.ExecutionMode;
            this.settings.CurrentExecutionMode = this.controllerHelper.OperationInfo.CurrentExecutionMode;
        }

        #endregion
    }
}
