using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// Checks that the project and file of a find result are still known to the project manager.
    /// </summary>
    public class GplFindResultValidator
    {
        private readonly ProjectManager projectManager;

        public GplFindResultValidator(ProjectManager projectManager)
        {
            this.projectManager = projectManager;
        }

        public bool Validate(GplFindResultBase result)
            => projectManager.Projects.Contains(result.Project) && result.Project.Files.Contains(result.File);
    }
}
