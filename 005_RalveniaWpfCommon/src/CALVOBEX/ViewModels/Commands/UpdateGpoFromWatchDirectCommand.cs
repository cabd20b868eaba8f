/*
 * Copies a watched value straight into the in-memory project data. OnCanExecute only checks that
 * the command parameter is a WatchItem whose handle passes IsValidArgument. OnExecute repeats
 * those checks, then resolves the project and file, asks gpoDataManager for that file's data and
 * writes into the entry whose reference name matches.
 */
using Communication = Ralvenia.Common.Communication;
using Ralvenia.Common.Communication.Managers.Monitoring.ProjectData;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class UpdateGpoFromWatchDirectCommand : UpdateGpoFromWatchCommandBase
    {
        /// <summary>
        /// Supplies the data objects of a given project file, which OnExecute searches by reference
        /// name.
        /// </summary>
        private readonly GpoDataManager gpoDataManager;

        public UpdateGpoFromWatchDirectCommand(Communication.Managers.Projects.ProjectManager projectManager,
            GpoDataManager gpoDataManager) : base(projectManager) {
            this.gpoDataManager = gpoDataManager;
        }

        protected override bool OnCanExecute() {
            // A missing parameter, or one that is not a WatchItem, disables the command.
            if (CommandParameter is not WatchItem item) { 
                return false;
            }

            // Whether the project and file exist is not checked here, so an enabled command can
            // still end with no effect when it runs.
            if (!IsValidArgument(item, out _, out _, out _, out _)) {
                return false;
            }

            return true;
        }

        protected override void OnExecute() {
            // The same checks run again here, so a call with an invalid parameter leaves without
            // effect.
            if (CommandParameter is not WatchItem item) {
                return;
            }

            if (!IsValidArgument(item, out var monitoringItem, out var projectName, out var fileName, out var variableName)) {
                return;
            }

            if (!GetProjectFile(projectName, fileName, out var project, out var projectFile)) {
                return;
            }

            var projectData = gpoDataManager.GetProjectData(project, projectFile);
            // Takes the first entry whose reference name matches. If none matches, nothing is
            // written.
            var data = projectData.FirstOrDefault(d => d.ReferenceName == variableName);
            if (data != null) {
                UpdateDataValue(data, monitoringItem);
            }
        }
    }
}
