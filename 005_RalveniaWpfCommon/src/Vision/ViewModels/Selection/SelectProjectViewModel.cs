using System;
using System.Linq;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Selection
{
    /// <summary>
    /// Picks a vision project from the server's list (load mode) or names one (new project mode,
    /// where picking a listed project copies its name into NewProjectName).
    /// </summary>
    public class SelectProjectViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string selectedProject;
        private string newProjectName;

        public string[] Projects { get; private set; }

        /// <summary>True when a name is typed rather than a listed project picked.</summary>
        public bool NewProjectMode { get; private set; }

        public string SelectedProject
        {
            get => selectedProject;
            set
            {
                if (UpdateValue(value, ref selectedProject))
                {
                    // Only in new project mode does a picked project fill the name; clearing the
                    // pick (null) keeps the typed name.
                    if (NewProjectMode && value != null)
                        NewProjectName = value;
                    AcceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string NewProjectName
        {
            get => newProjectName;
            set
            {
                if (UpdateValue(value, ref newProjectName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public SelectProjectViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService,
            string[] projects, string projectName, bool newProjectMode)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            Projects = projects ?? new string[0];
            NewProjectMode = newProjectMode;
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));

            // Both fields are set directly. A projectName not in the list leaves nothing selected,
            // so in load mode Accept stays disabled until a project is picked.
            newProjectName = projectName;
            selectedProject = Projects.FirstOrDefault(p => p == projectName);
        }

        private bool CanAccept()
        {
            // In load mode only the picked project counts; NewProjectName is ignored.
            if (!NewProjectMode)
                return SelectedProject != null;

            // Only this check trims; NewProjectName keeps any surrounding spaces. A blank or
            // whitespace-only name is refused.
            string name = NewProjectName?.Trim();
            return !string.IsNullOrEmpty(name) && !gplNameService.AnyInvalidCharacters(name);
        }
    }
}
