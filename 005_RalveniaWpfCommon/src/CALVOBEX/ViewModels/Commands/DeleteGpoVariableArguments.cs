/*
 * Bundles the selected project data items with the project and file they belong to, all fixed at
 * construction, as a parameter that DeleteGpoVariableCommand accepts.
 */
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    class DeleteGpoVariableArguments
    {
        public GplProjectData[] ProjectData { get; private set; }
        public GplProject Project { get; private set; }
        public GplFile File {  get; private set; }

        public DeleteGpoVariableArguments(GplProjectData[] projectData, GplProject project, GplFile file)
        {
            ProjectData = projectData;
            Project = project;
            File = file;
        }
    }
}
