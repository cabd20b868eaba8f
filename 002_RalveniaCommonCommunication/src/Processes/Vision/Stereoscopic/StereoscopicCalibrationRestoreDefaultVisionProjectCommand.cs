/*
 * Returns the vision engine to the project supplied by a delegate after removing the @Calibration
 * project built by the generate command. OnExecute deletes @Calibration if it exists and stops if
 * the wanted project is already active. A null or empty name clears the active project; any other
 * name is loaded.
 */
using System;
using System.Linq;

using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public class StereoscopicCalibrationRestoreDefaultVisionProjectCommand : BackgroundCommandBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly VisionProjectClientHelper visionProjectClientHelper;
        private readonly Func<string> defaultProjectHelper;

        public StereoscopicCalibrationRestoreDefaultVisionProjectCommand(
            ILogService logService,
            IVisionEngineClientService communicationService,
            Func<string> defaultProjectHelper)
            : base(logService)
        {
            this.communicationService = communicationService;
            this.visionProjectClientHelper = new VisionProjectClientHelper(communicationService);
            this.defaultProjectHelper = defaultProjectHelper;
        }

        protected override bool OnCanExecute()
        {
            return this.communicationService.IsConnected;
        }

        protected override void OnExecute()
        {
            // The delegate is read at execution time, so the command uses whatever value is behind
            // it now.
            string defaultProjectName = this.defaultProjectHelper();
            
            // Deletion comes before the early return, so @Calibration is removed even when the
            // active project needs no change.
            if (this.communicationService.AvailableProjects.Contains(StereoscopicCalibrationGenerateDefaultVisionProjectCommand.DefaultProjectName))
            {
                this.visionProjectClientHelper.DeleteProject(StereoscopicCalibrationGenerateDefaultVisionProjectCommand.DefaultProjectName);
            }

            if (this.communicationService.ActiveProjectName == defaultProjectName)
            {
                return;
            }

            // Reached only when the active name differs from this one, because that equality check
            // returns first.
            if(string.IsNullOrEmpty(defaultProjectName) == true)
            {
                this.visionProjectClientHelper.ClearActiveProject();
                return;
            }

            this.visionProjectClientHelper.LoadProject(defaultProjectName);
        }
    }
}
