/*
 * Moves the editor to the source line of the selected breakpoint. The breakpoint is matched by
 * name to an in-memory project and then to a file, the project's cache is updated if it is marked
 * invalid, and the injected navigation callback then receives the project, file and line.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class BreakpointGotoCommand : BackgroundCommandBase
    {
        private readonly ProjectManager projectManager;

        private readonly Func<Breakpoint> selectedBreakpoint;
        private readonly Action<GplProject, GplFile, int> navigateToLine;

        public BreakpointGotoCommand(ILogService logService, ProjectManager projectManager, Func<Breakpoint> selectedBreakpoint, Action<GplProject, GplFile, int> navigateToLine)
            : base(logService)
        {
            this.projectManager = projectManager;

            this.selectedBreakpoint = selectedBreakpoint;
            this.navigateToLine = navigateToLine;
        }

        protected override bool OnCanExecute()
        {
            // The delegate is invoked on every check, so enablement follows the current selection.
            return selectedBreakpoint() != null;
        }

        protected override void OnExecute()
        {
            Breakpoint breakpoint = selectedBreakpoint();
            if (breakpoint == null)
            {
                return;
            }

            // Names are compared with case-sensitive ==; with duplicate names the first project
            // wins, and a breakpoint whose project is not among the memory projects is silently
            // ignored.
            GplProject project = projectManager.MemoryProjects.FirstOrDefault(p => p.Name == breakpoint.ProjectName);
            if (project == null)
            {
                return;
            }

            GplFile file = project.Files.FirstOrDefault(f => f.Name == breakpoint.FileName);
            if (file == null)
            {
                return;
            }

            // Only an invalid cache is updated, passing 20000, and this happens before the
            // callback runs; a valid cache is left as is.
            if (!project.IsCacheValid)
            {
                projectManager.UpdateCache(project, 20000);
            }

            navigateToLine(project, file, breakpoint.FileLine);
        }
    }
}
