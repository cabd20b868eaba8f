/*
 * Resets the tool on the currently selected robot through SetToolManager as a background command.
 * OnBeforeExecution asks the user to confirm and only then defers to the base check. OnExecute
 * points the manager at the selected robot, enables it, waits for background activity to settle,
 * requests the reset, waits again, and turns any error message into an exception. The finally
 * block disables the manager on every exit path.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.SetTool;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Selection;
    using Ralvenia.Wpf.Common.Resources.Services.Working;
    using System;

    internal class ResetRobotToolCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly SetToolManager setToolManager;
        private readonly IWorkingSource workingSource;

        public ResetRobotToolCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            ISelectedRobotService selectedRobotService,
            SetToolManager setToolManager,
            IWorkingSource workingSource)
            : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.selectedRobotService = selectedRobotService;
            this.setToolManager = setToolManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning;
        }

        protected override bool OnBeforeExecution()
        {
            // Declining returns false at once, so the base-class check is not consulted.
            var ok = this.calvoBexPromptService.ConfirmResetTool();
            if (!ok)
            {
                return false;
            }

            return
                base.OnBeforeExecution();
        }

        protected override void OnExecute()
        {
            try
            {
                // The robot number is assigned before Enable and ResetTool, using the selection as
                // it stands at execution time.
                this.setToolManager.RobotNumber =
                    this.selectedRobotService.SelectedRobot;
                this.setToolManager.Enable();

                // Both waits use the same predicate and the limit 10000. Their behaviour when the
                // limit passes is decided by Wait.
                this.Wait(
                    () =>
                    !this.setToolManager.IsBackgroundExecuting,
                    10000);

                this.setToolManager.ResetTool();

                this.Wait(
                    () =>
                    !this.setToolManager.IsBackgroundExecuting,
                    10000);

                // A non-empty error message read after the second wait becomes an
                // InvalidOperationException. Null or empty means success.
                var errorMessage = this.setToolManager.ErrorMessage;
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    throw new InvalidOperationException(errorMessage);
                }
            }
            finally
            {
                // Disable runs even when Enable, a wait, ResetTool or the error check throws.
                this.setToolManager.Disable();
            }
        }

        #endregion
    }
}
