/*
 * Clears every breakpoint held in the shared execution state in one step, and is enabled only
 * while at least one breakpoint exists.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class BreakpointDeleteAllCommand : CommandBase
    {
        private readonly ExecutionState executionState;

        public BreakpointDeleteAllCommand(ILogService logService, ExecutionState executionState)
        {
            this.executionState = executionState;
        }


        protected override bool OnCanExecute()
        {
            // Zero breakpoints disables the command.
            return executionState.Breakpoints.Count > 0;
        }

        protected override void OnExecute()
        {
            executionState.ClearAllBreakpoints();
        }
    }
}
