/*
 * Runs the locate-target step of a vision setup on top of VisionLocationProcess. It owns a
 * LocateTargetSettings object and adds an automatic-locate command to the base commands. The
 * command's result reaches the process through the settings: a change of VisionTargetPosition
 * marks the process complete. Every setting change also re-evaluates whether auto-locate can run.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Processes.Vision.LocateTarget
{
    public class LocateTargetProcess : VisionLocationProcess<LocateTargetSettings>
    {
        #region Private Fields

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        #endregion

        #region Public Fields

        public LocateAutoCommand AutoLocateCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Without a camera; Settings.Camera stays null until it is set elsewhere.
        /// </summary>
        public LocateTargetProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData) :
            this(languageService, logService, communicationService, robotCommService, projectData, null)
        {
        }

        public LocateTargetProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData, RemoteCamera camera) :
            base(languageService, logService, communicationService, robotCommService, projectData)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            // Settings are replaced after the base constructor, so the process always works on
            // LocateTargetSettings with the given camera.
            Settings = new LocateTargetSettings(languageService, logService);
            Settings.Camera = camera;
        }

        #endregion

        #region VisionLocationProcessBase Implementation

        protected override void InitializeCommands()
        {
            base.InitializeCommands();

            // The command receives the same Settings instance, which is how its located position
            // flows back to this process.
            AutoLocateCommand = new LocateAutoCommand(logService, communicationService, robotCommService, Settings);
            AutoLocateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
        }

        protected override void SettingChanged(string propertyName)
        {
            // Refreshed on every setting change, not just connection-related ones, because
            // CanExecute depends on state this method does not check.
            AutoLocateCommand.RaiseCanExecuteChanged();

            base.SettingChanged(propertyName);

            // Completion follows the settings change notification. LocateTargetSettings raises it
            // only when the assigned position differs from the stored one.
            if (propertyName == "VisionTargetPosition")
            {
                this.IsComplete = true;
            }
        }

        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();
            AutoLocateCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
