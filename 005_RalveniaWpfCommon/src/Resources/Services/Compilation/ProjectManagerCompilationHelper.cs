using System;
using System.Diagnostics;
using System.Threading;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
    public class ProjectManagerCompilationHelper : IProjectManagerCompilationHelper
    {
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly ProjectManager projectManager;

        public ProjectManagerCompilationHelper(IProjectCompilationHelper projectCompilationHelper, ProjectManager projectManager)
        {
            this.projectCompilationHelper = projectCompilationHelper;
            this.projectManager = projectManager;
        }

        public void CompileProject(GplProject project)
        {
            if (!project.IsCacheValid)
            {
                // A stale cache is refreshed first, with a 20000 ms limit, so compilation works on
                // current data.
                projectManager.UpdateCache(project, 20000);
            }

            // A project already being tracked is compiled by the background process on its own;
            // only untracked projects are registered and waited on here.
            if (!projectCompilationHelper.IsBeingTracked(project))
            {
                ForceProjectCompile(project);
            }
        }

        /// <summary>
        /// Waits till the project is compiled.
        /// </summary>
        /// <remarks>
        /// Because compilation is asynchronous the method waits for the project to be compiled or till a certain amount of time has passed.
        /// </remarks>
        /// <param name="project">The project that needs to be compiled.</param>
        private void ForceProjectCompile(GplProject project)
        {
            // Written by the update handler and read by the wait loop; the flag only becomes true
            // from a ProjectUpdated event for this exact project instance.
            var isCompiled = false;
            Action<GplProject> projectUpdatedHandler = p =>
            {
                if (p == project)
                {
                    isCompiled = this.projectCompilationHelper.IsCompiled(project);
                }
            };

            // Subscribe before Register so an update raised during or right after registration is
            // not missed.
            this.projectCompilationHelper.ProjectUpdated += projectUpdatedHandler;
            try
            {
                // Registering means that the compilation process is now watching this project for updates / missing compilation data.
                this.projectCompilationHelper.Register(project);

                // Wait till the project gets compiled.
                this.WaitCondition(() => isCompiled, 10000);
            }
            finally
            {
                // Always unsubscribed, even on timeout, so the closure does not keep this project
                // alive or keep setting a stale flag.
                this.projectCompilationHelper.ProjectUpdated -= projectUpdatedHandler;
            }
        }

        /// <summary>
        /// Waits for a condition or an exception on a timeout.
        /// </summary>
        private void WaitCondition(Func<bool> condition, int timeout = 10000)
        {
            var stopWatch = Stopwatch.StartNew();
            while (!condition())
            {
                // Sleep for a while to free up time for the background thread.
                Thread.Sleep(10);

                // If time is exceeded, throw an exception.
                if (stopWatch.ElapsedMilliseconds > timeout)
                {
                    // Thrown once more than timeout milliseconds pass without the condition
                    // turning true, so the caller blocks at most about timeout plus one 10 ms
                    // sleep.
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
