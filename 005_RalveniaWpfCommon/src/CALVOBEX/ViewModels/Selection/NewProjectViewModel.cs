using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the name, repository and project type of a new (copied, imported) project. Controller
    /// repositories are offered only when allowed.
    /// </summary>
    public class NewProjectViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;
        private bool canEditName;
        private ProjectRepository selectedRepository;
        private DefaultProjectType projectType;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public bool CanEditName
        {
            get => canEditName;
            // Whether the name is editable does not affect Accept.
            set => UpdateValue(value, ref canEditName);
        }

        public ObservableCollection<ProjectRepository> AvailableRepositories { get; private set; }

        public ProjectRepository SelectedRepository
        {
            get => selectedRepository;
            set
            {
                if (UpdateValue(value, ref selectedRepository))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public DefaultProjectType[] AvailableProjectTypes { get; private set; }

        public DefaultProjectType ProjectType
        {
            get => projectType;
            // The project type does not affect Accept.
            set => UpdateValue(value, ref projectType);
        }

        public bool CanSelectProjectType { get; private set; }

        public NewProjectViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService, ProjectManager projectManager,
            bool allowControllerProjects, bool allowProjectTypeSelection)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            newName = string.Empty;
            canEditName = true;
            // This is fixed at construction. ProjectType still holds a value when the choice is
            // not offered.
            CanSelectProjectType = allowProjectTypeSelection;
            AvailableProjectTypes = (DefaultProjectType[])Enum.GetValues(typeof(DefaultProjectType));

            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));

            // Flash and memory repositories count as the controller's. They are left out unless
            // allowControllerProjects is set.
            bool IsController(ProjectRepository r) => r.Source == ProjectSource.RemoteFlash || r.Source == ProjectSource.RemoteMemory;
            AvailableRepositories = new ObservableCollection<ProjectRepository>(
                projectManager.Repositories.Where(r => allowControllerProjects || !IsController(r)));
            // The field is set directly, so no change is raised here. The first repository is
            // preselected. If there is none, it is null and Accept stays disabled.
            selectedRepository = AvailableRepositories.FirstOrDefault();
        }

        private bool CanAccept()
        {
            string name = NewName?.Trim();
            // A repository must be chosen, and the trimmed name must be non-empty, use valid
            // characters and not be reserved.
            return SelectedRepository != null && !string.IsNullOrEmpty(name)
                && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}
