/*
 * Lets the user pick a project that contains a scene file. The constructor creates the accept and
 * cancel commands, then walks the project manager's repositories and adds one grouped entry for
 * each repository holding at least one such project. Changing SelectedProject re-evaluates whether
 * Accept can run. Accept and Cancel report the outcome through SelectionMode.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes {
    class SelectVisualizerProjectViewModel : ViewModelBase {
        private readonly ProjectManager projectManager;
        /// <summary>
        /// Receives true from Accept and false from Cancel; if it is unset, both commands do
        /// nothing.
        /// </summary>
        public Action<bool> SelectionMode { get; set; }


        private GplProject selectedProject;
        public GplProject SelectedProject {
            get { return selectedProject; }
            set {
                // Whether Accept can run depends on this value, so its enabled state is refreshed
                // only when UpdateValue reports a change.
                if (UpdateValue(value, ref selectedProject, "SelectedProject"))
                    UpdateCommandStates();
            }
        }

        public ExtendedObservableCollection<ProjectRepositoryItem> AvailableRepositories { get; private set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public SelectVisualizerProjectViewModel(ILanguageService languageService, ILogService logService, ProjectManager projectManager) : base(languageService, logService) {
            this.projectManager = projectManager;

            AvailableRepositories = new ExtendedObservableCollection<ProjectRepositoryItem>();

            // Commands must exist before any selection is made, since the SelectedProject setter
            // raises AcceptCommand's change notification.
            InitializeCommands();
            InitializeProjects();
        }


        private void InitializeCommands() {
            AcceptCommand = new DelegateCommand(OnAccept, () => SelectedProject != null);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        private void InitializeProjects() {
            foreach (var repository in projectManager.Repositories) {
                // Non-local repositories are always considered; local ones only while the project
                // manager is connected.
                if (!(repository.Source == ProjectSource.Local || repository.Source == ProjectSource.Local) || projectManager.IsConnected) {
                    var projects = repository.Projects.Where((p) => HasSceneFile(p));

                    // Repositories with no project holding a scene file are left out entirely, so
                    // no empty group is shown.
                    if (projects.Any()) {
                        string name = repository.Alias;

                        if (repository.Source == ProjectSource.Local || repository.Source == ProjectSource.Local) {
                            name = repository.Alias;
                        }

                        var repo = new ProjectRepositoryItem(name);

                        repo.Projects.AddRange(projects);
                        AvailableRepositories.Add(repo);
                    }
                }
            }
        }

        private bool HasSceneFile(GplProject project) {
            return project.Files.Any((f) => f.Kind == GplFileType.Scene);
        }

        private void UpdateCommandStates() {
            AcceptCommand.RaiseCanExecuteChanged();
        }

        private void OnAccept() {
            SelectionMode?.Invoke(true);
        }

        private void OnCancel() {
            SelectionMode?.Invoke(false);
        }
    }
}
