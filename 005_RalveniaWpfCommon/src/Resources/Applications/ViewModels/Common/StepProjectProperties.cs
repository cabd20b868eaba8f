/*
 * Wizard step where the user names a project and picks the repository it will be saved to. The
 * constructor fills two parallel lists, one of display names for binding and one of repository
 * objects. It then preselects the first entry, which writes that repository into
 * ProjectProperties.Destination. While the step is selected, it listens to ProjectProperties.
 * Configuration changes recompute whether Next is allowed, and name or destination changes
 * renotify the two duplicate-name flags. Next requires a configured project whose name clashes
 * neither with the chosen repository nor with the vision server's project list.
 */
using System.ComponentModel;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepProjectProperties : StepBase
    {
        private readonly ProjectManager projectManager;
        private readonly IVisionEngineClientService visionEngineClientService;
        /// <summary>
        /// Kept index-aligned with RepositoryNames: entry i here is the repository whose alias is
        /// entry i there.
        /// </summary>
        private readonly List<ProjectRepository> projectRepositories;
        /// <summary>
        /// A value of -1 means nothing is selected, and it stays that way when no repository is
        /// offered.
        /// </summary>
        private int selectedRepositoryIndex;

        public ProjectProperties ProjectProperties { get; private set; }
        public ExtendedObservableCollection<string> RepositoryNames { get; private set; }
        public int SelectedRepositoryIndex
        {
            get => selectedRepositoryIndex;

            set
            {
                // Destination changes only when UpdateValue returns true and the index lies inside
                // the list. For example, with three repositories, setting 2 selects the third,
                // while -1 or 3 is stored but leaves Destination as it was.
                if (UpdateValue(value, ref selectedRepositoryIndex) && selectedRepositoryIndex >= 0 &&
                    selectedRepositoryIndex < projectRepositories.Count)
                {
                    ProjectProperties.Destination = projectRepositories[selectedRepositoryIndex];
                }
            }
        }

        public bool IsProjectNameDuplicatedInRepository
        {
            get
            {
                var projectName = ProjectProperties.ProjectName;
                var destination = ProjectProperties.Destination;

                // The comparison ignores case, so an existing 'Line1' in the chosen repository
                // matches a new name 'LINE1'. With no destination or an empty name there is no
                // clash.
                if (destination != null && !string.IsNullOrEmpty(projectName) &&
                    destination.Projects.Any(p => string.Compare(p.Name, projectName, true) == 0))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsProjectNameDuplicatedInVisionServer
        {
            get
            {
                // Without a vision service, as with the four-argument constructor, the server
                // check never reports a clash.
                if (visionEngineClientService == null)
                {
                    return false;
                }

                var projectName = ProjectProperties.ProjectName;
                return visionEngineClientService.AvailableProjects.Any(p => string.Compare(p, projectName, true) == 0);
            }
        }

        /// <summary>
        /// Chains to the full constructor with a null vision service. The body then assigns fresh
        /// fields and lists and rebuilds them from the project manager, ending as that constructor
        /// would without a service.
        /// </summary>
        public StepProjectProperties(ILanguageService languageService, ILogService logService,
            ProjectManager projectManager, ProjectProperties projectProperties) :
            this(languageService, logService, (IVisionEngineClientService)null, projectManager, projectProperties)
        {
            this.projectManager = projectManager;
            ProjectProperties = projectProperties;
            IsPreviousAvailable = true;
            IsNextAvailable = false;
            selectedRepositoryIndex = -1;
            projectRepositories = new List<ProjectRepository>();
            RepositoryNames = new ExtendedObservableCollection<string>();

            InitializeRepositoryNames();

            Title = Translate("CALVOBEX_Step_ProjectProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ProjectProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ProjectProperties_Instructions");
            Details = Translate("CALVOBEX_Step_ProjectProperties_Details");
        }

        public StepProjectProperties(ILanguageService languageService, ILogService logService,
            IVisionEngineClientService visionEngineClientService, ProjectManager projectManager,
            ProjectProperties projectProperties) :
            base(languageService, logService, "StepProjectPropertiesTemplate")
        {
            this.visionEngineClientService = visionEngineClientService;
            this.projectManager = projectManager;
            ProjectProperties = projectProperties;
            IsPreviousAvailable = true;
            IsNextAvailable = false;
            selectedRepositoryIndex = -1;
            projectRepositories = new List<ProjectRepository>();
            RepositoryNames = new ExtendedObservableCollection<string>();

            // Runs after the lists exist and ProjectProperties is set, because selecting index 0
            // writes into ProjectProperties.Destination.
            InitializeRepositoryNames();

            Title = Translate("CALVOBEX_Step_ProjectProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ProjectProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ProjectProperties_Instructions");
            Details = Translate("CALVOBEX_Step_ProjectProperties_Details");
        }

        private void InitializeRepositoryNames()
        {
            // The controller's flash and memory repositories are offered only when connected, and
            // only the first of each source; all local repositories always follow.
            if (projectManager.IsConnected)
            {
                var robotRepo = projectManager.Repositories.FirstOrDefault(
                    r => r.Source == ProjectSource.RemoteFlash);
                if (robotRepo != null)
                {
                    RepositoryNames.Add(robotRepo.Alias);
                    projectRepositories.Add(robotRepo);
                }

                var visionRepo = projectManager.Repositories.FirstOrDefault(
                    r => r.Source == ProjectSource.RemoteMemory);
                if (visionRepo != null)
                {
                    RepositoryNames.Add(visionRepo.Alias);
                    projectRepositories.Add(visionRepo);
                }
            }

            // Example: when connected with one flash, one memory and two local repositories, the
            // lists hold flash at 0, memory at 1 and the locals at 2 and 3. When disconnected,
            // only the locals appear, starting at 0.
            var localRepos = projectManager.Repositories.Where(r => r.Source == ProjectSource.Local).ToArray();
            foreach (var repo in localRepos)
            {
                RepositoryNames.Add(repo.Alias);
                projectRepositories.Add(repo);
            }

            if (RepositoryNames.Any())
            {
                // Goes through the property setter so that the first entry also becomes
                // ProjectProperties.Destination.
                SelectedRepositoryIndex = 0;
            }
        }

        private void UpdateStatus()
        {
            // Example: configured properties whose name already exists in the chosen repository
            // keep Next disabled even though IsConfigured is true.
            IsNextAvailable = ProjectProperties.IsConfigured && !IsProjectNameDuplicatedInRepository &&
                              !IsProjectNameDuplicatedInVisionServer;
        }

        protected override void OnSelected()
        {
            ProjectProperties.PropertyChanged += ProjectProperties_PropertyChanged;
            UpdateStatus();

            base.OnSelected();
        }

        private void ProjectProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConfigured")
            {
                UpdateStatus();
            }
            else if (e.PropertyName == "ProjectName" || e.PropertyName == "Destination")
            {
                OnPropertyChanged("IsProjectNameDuplicatedInRepository");
                OnPropertyChanged("IsProjectNameDuplicatedInVisionServer");
            }
        }

        protected override void OnUnselected()
        {
            ProjectProperties.PropertyChanged -= ProjectProperties_PropertyChanged;

            base.OnUnselected();
        }
    }
}
