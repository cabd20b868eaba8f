/*
 * Bundles the project, the file and the data entries that a delete of indexed object-file
 * variables works on. The properties have private setters, so they cannot be reassigned after
 * construction.
 */
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DeleteGpoIndexVariableArguments
    {
        public GplProjectData[] ProjectData { get; private set; }
        public GplProject Project { get; private set; }
        public GplFile File { get; private set; }

        public DeleteGpoIndexVariableArguments(GplProjectData[] projectData, GplProject project, GplFile file)
        {
            this.ProjectData = projectData;
            this.Project = project;
            this.File = file;
        }
    }
}
