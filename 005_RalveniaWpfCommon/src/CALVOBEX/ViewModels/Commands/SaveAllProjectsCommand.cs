/*
 * Saves every project that ProjectManager knows. OnBeforeExecution first passes each file of each
 * project to saveProjectFileHelper, then turns save mode on. OnExecute saves the projects one at a
 * time and waits for ProjectManager's background work after each. Its finally block turns save
 * mode off even if a save throws.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class SaveAllProjectsCommand : BackgroundCommandBase
    {
        public SaveAllProjectsCommand(ILogService logService, ProjectManager projectManager, IWorkingSource workingSource, Action<GplProject, GplFile> saveProjectFileHelper, Action<bool> saveModeChangedHelper) : base(logService)
        {
            this.projectManager = projectManager;
            this.workingSource = workingSource;
            this.saveProjectFileHelper = saveProjectFileHelper;
            this.saveModeChangedHelper = saveModeChangedHelper;
        }

        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;
        private readonly Action<GplProject, GplFile> saveProjectFileHelper;
        private readonly Action<bool> saveModeChangedHelper;

        protected override bool OnCanExecute()
        {
            // One modified project is enough to turn the command on, yet OnExecute calls
            // SaveProject on every project, modified or not.
            return !this.workingSource.IsRunning && this.projectManager.Projects.Any(p => p.IsModified);
        }

        protected override bool OnBeforeExecution()
        {
            foreach (var project in this.projectManager.Projects)
            {
                foreach (var file in project.Files)
                {
                    // Every file goes through the helper before any project is saved.
                    this.saveProjectFileHelper(project, file);
                }
            }

            this.saveModeChangedHelper(true);

            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                foreach (var project in this.projectManager.Projects)
                {
                    this.projectManager.SaveProject(project);

                    // Waiting after each save keeps the saves from overlapping. Each wait is
                    // bounded by the 15000 argument.
                    this.WaitCondition(() => !this.projectManager.IsBackgroundExecuting, 15000);
                }
            }
            finally
            {
                this.saveModeChangedHelper(false);
            }
        }
    }
}
