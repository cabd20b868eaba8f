/*
 * Removes the breakpoint currently selected in the execution state by calling ToggleBreakpoint
 * with that breakpoint's own project, file and line; with no selection the command is disabled and
 * does nothing.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class BreakpointDeleteCommand : CommandBase
    {
        private readonly ExecutionState executionState;

        public BreakpointDeleteCommand(ExecutionState executionState)
        {
            this.executionState = executionState;
        }

        protected override bool OnCanExecute()
        {
            return executionState.SelectedBreakpoint != null;
        }

        protected override void OnExecute()
        {
            Breakpoint breakpoint = executionState.SelectedBreakpoint;
            // The selection is read again here because it may have changed after the enabled
            // check.
            if (breakpoint == null)
            {
                return;
            }

            executionState.ToggleBreakpoint(breakpoint.ProjectName, breakpoint.FileName, breakpoint.FileLine);
        }
    }
}
