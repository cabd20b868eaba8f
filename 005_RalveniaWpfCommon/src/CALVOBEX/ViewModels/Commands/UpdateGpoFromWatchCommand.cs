/*
 * Writes the value of the watch item selected in the watch configuration into the matching GPO
 * variable, and optionally also each of its sub-items. IsValidArgument yields the monitoring item
 * and the project, file and variable names from the selection, and GetProjectFile turns those
 * names into a project and file. The GPO data manager then supplies the project data whose
 * reference name matches the variable.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class UpdateGpoFromWatchCommand : UpdateGpoFromWatchCommandBase
    {
        private readonly GpoDataManager gpoDataManager;

        private readonly WatchConfiguration watchConfiguration;
        /// <summary>
        /// When true, sub-items are written as well, and a selected item without sub-items disables
        /// the command.
        /// </summary>
        private readonly bool allItems;

        public UpdateGpoFromWatchCommand(ProjectManager projectManager, GpoDataManager gpoDataManager, WatchConfiguration watchConfiguration, bool allItems)
            : base(projectManager)
        {
            this.gpoDataManager = gpoDataManager;

            this.watchConfiguration = watchConfiguration;
            this.allItems = allItems;
        }

        protected override bool OnCanExecute()
        {
            if (!IsValidArgument(watchConfiguration.SelectedItem, out MonitoringItemBase monitoringItem, out string projectName, out string fileName, out string variableName))
            {
                return false;
            }

            if (allItems && monitoringItem.Items.Length == 0)
            {
                return false;
            }

            return true;
        }

        protected override void OnExecute()
        {
            // The validation runs again here because the selection may change between the enabled
            // check and execution.
            if (!IsValidArgument(watchConfiguration.SelectedItem, out MonitoringItemBase monitoringItem, out string projectName, out string fileName, out string variableName))
            {
                return;
            }

            if (!GetProjectFile(projectName, fileName, out GplProject project, out GplFile file))
            {
                return;
            }

            // The variable is matched by reference name; if no data matches, nothing is changed.
            GplProjectData projectData = gpoDataManager.GetProjectData(project, file).FirstOrDefault(d => d.ReferenceName == variableName);
            if (projectData != null)
            {
                UpdateDataValue(projectData, monitoringItem);
                // The parent item is applied first, then each sub-item in array order, all to the
                // same project data.
                if (allItems)
                {
                    foreach (MonitoringItemBase monitoringSubItem in monitoringItem.Items)
                    {
                        UpdateDataValue(projectData, monitoringSubItem);
                    }
                }
            }
        }
    }
}
