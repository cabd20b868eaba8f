/*
 * Lets the user change the controller's breakpoint handling. The command is available only while a
 * connection is open and no background work is running. On execution the current
 * BreakpointExecutionMode and exception code list are read from ExecutionManager and passed to the
 * prompt dialog. The edited mode and codes are applied through SetBreakpointMode only when the
 * dialog result equals true.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ShowBreakpointModeCommand : CommandBase
    {
        private readonly IGDSPromptService calvobexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;

        public ShowBreakpointModeCommand(IGDSPromptService calvobexPromptService,
                                         ConnectionManager connectionManager,
                                         ExecutionManager executionManager,
                                         IWorkingSource workingSource)
        {
            this.calvobexPromptService = calvobexPromptService;
            this.connectionManager = connectionManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning && connectionManager.IsConnected;
        }

        protected override void OnExecute()
        {
            var mode = executionManager.BreakpointExecutionMode;
            var exceptionCodes = executionManager.BreakOnExceptionCodes;

            // Any result other than true leaves ExecutionManager's settings as they were, and
            // newMode and newExceptionCodes are discarded.
            if (calvobexPromptService.ShowBreakpointModeUI(mode, exceptionCodes, out BreakpointExecutionMode newMode, out int[] newExceptionCodes) == true)
            {
                executionManager.SetBreakpointMode(newMode, newExceptionCodes);
            }
        }
    }
}
