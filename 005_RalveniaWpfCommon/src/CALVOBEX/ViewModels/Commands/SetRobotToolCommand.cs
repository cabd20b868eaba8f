/*
 * Sends a tool transform, given as the command parameter, to the selected robot through the
 * set-tool manager, once the user confirms. Execution sets the robot number, enables the manager,
 * sets the tool and reads the manager's error message. It waits up to 10000 ms for the manager's
 * background work after enabling and again after setting the tool. The finally block disables the
 * manager whether or not an exception is thrown.
 */
using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class SetRobotToolCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly SetToolManager setToolManager;
        private readonly IWorkingSource workingSource;

        public SetRobotToolCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            ISelectedRobotService selectedRobotService,
            SetToolManager setToolManager,
            IWorkingSource workingSource
            )
            : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.selectedRobotService = selectedRobotService;
            this.setToolManager = setToolManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning;
        }

        protected override bool OnBeforeExecution()
        {
            // Declining the prompt cancels the command; otherwise the base class decides.
            if (!this.calvoBexPromptService.ConfirmSetTool())
            {
                return false;
            }

            return base.OnBeforeExecution();
        }

        protected override void OnExecute()
        {
            try
            {
                GplTransform transform = this.CommandParameter as GplTransform;
                // A missing parameter, or one of the wrong type, throws here, and the finally
                // block still disables the manager.
                if(transform == null)
                    throw new ArgumentException();

                // The selected robot is read at execution time, not when the user confirmed.
                setToolManager.RobotNumber = selectedRobotService.SelectedRobot;
                setToolManager.Enable();
                this.Wait(() => !setToolManager.IsBackgroundExecuting, 10000);

                setToolManager.SetTool(transform);
                this.Wait(() => !setToolManager.IsBackgroundExecuting, 10000);
                // A non-empty error message left by the manager after SetTool becomes an
                // InvalidOperationException.
                string message = setToolManager.ErrorMessage;
                if (!string.IsNullOrEmpty(message))
                {
                    throw new InvalidOperationException(message);
                }
            }
            finally
            {
                setToolManager.Disable();
            }
        }
    }
}
