namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// Drag data of project variables (locations, frames) taken from a data file editor and
    /// dropped on the visualizer, or passed to the add-to-visualizer command.
    /// </summary>
    public class ProjectDataDropDescriptor
    {
        public GplProject Project { get; private set; }

        /// <summary>The data file the variables belong to.</summary>
        public GplFile File { get; private set; }

        /// <summary>The dragged variables, in selection order.</summary>
        public GplProjectData[] ProjectData { get; private set; }

        public ProjectDataDropDescriptor(GplProject project, GplFile file, GplProjectData[] projectData)
        {
            this.Project = project;
            this.File = file;
            this.ProjectData = projectData;
        }
    }
}
