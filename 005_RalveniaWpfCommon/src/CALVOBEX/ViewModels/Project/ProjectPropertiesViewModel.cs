/*
 * Edits a GplProject's entry point and its ordered list of linked libraries in a dialog. The
 * constructor copies the entry point, file names and libraries into local state, so edits stay
 * here until OnAccept writes them back through UpdateProperties and reports true through
 * SelectionMode; Cancel reports false and writes nothing. Each edit sets isModified and calls
 * UpdateCommandStates, which re-queries Accept, Delete, Up and Down. SelectedLibraryIndex is -1
 * when nothing is selected.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Project
{
    /// <summary>
    /// ViewModel for the project properties dialog.
    /// </summary>
    public class ProjectPropertiesViewModel : ViewModelBase
    {
        private readonly IGDSPromptService calvobexPromptService;
        private readonly GplProject project;

        /// <summary>
        /// All available library projects which can be added.
        /// </summary>
        private readonly string[] availableLibraryProjects;

        /// <summary>
        /// Is this object modified? (And able to accept?)
        /// </summary>
        private bool isModified;

        /// <summary>
        /// Kept apart from project.EntryPoint until Accept writes it back.
        /// </summary>
        private string startingMethod;

        /// <summary>
        /// Index into Libraries, or -1 for no selection; the library commands test it against 0 and
        /// against Count.
        /// </summary>
        private int selectedLibraryIndex;

        /// <summary>
        /// Invoked when the dialog closes; true when the changes were accepted.
        /// </summary>
        public Action<bool> SelectionMode { get; set; }

        /// <summary>
        /// Project edit date.
        /// </summary>
        public string EditDate
        {
            get { return project.EditDate; }
        }

        /// <summary>
        /// Project name.
        /// </summary>
        public string Name
        {
            get
            {
                return project.Name;
            }
        }

        /// <summary>
        /// Project file name.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return project.ProjectName;
            }
        }

        /// <summary>
        /// Available entry methods.
        /// </summary>
        public ExtendedObservableCollection<string> EntryMethods { get; private set; }

        /// <summary>
        /// Project startup method.
        /// </summary>
        public string StartingMethod
        {
            get
            {
                return this.startingMethod;
            }
            set
            {
                // Only when UpdateValue reports a change is the dialog marked modified and the
                // commands re-queried.
                if (UpdateValue(value, ref this.startingMethod, "StartingMethod"))
                {
                    this.isModified = true;
                    this.UpdateCommandStates();
                }
            }
        }

        /// <summary>
        /// List of files which are part of this project.
        /// </summary>
        public ExtendedObservableCollection<string> Files { get; private set; }

        /// <summary>
        /// List of libraries which are linked to this project.
        /// </summary>
        public ExtendedObservableCollection<string> Libraries { get; private set; }

        /// <summary>
        /// Currently selected library index.
        /// </summary>
        public int SelectedLibraryIndex
        {
            get
            {
                return selectedLibraryIndex;
            }
            set
            {
                // Changing the selection does not set isModified; it only re-evaluates which
                // library commands are enabled.
                if (UpdateValue(value, ref this.selectedLibraryIndex, "SelectedLibraryIndex"))
                {
                    UpdateCommandStates();
                }
            }
        }

        /// <summary>
        /// Accept command.
        /// </summary>
        public DelegateCommand AcceptCommand { get; private set; }

        /// <summary>
        /// Cancel command.
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Adds a library to the project.
        /// </summary>
        public DelegateCommand LibraryItemAdd { get; private set; }

        /// <summary>
        /// Deletes a library file.
        /// </summary>
        public DelegateCommand LibraryItemDelete { get; private set; }

        /// <summary>
        /// Moves the selected library file one up in the list.
        /// </summary>
        public DelegateCommand LibraryItemUp { get; private set; }

        /// <summary>
        /// Moves the selected library file one down in the list.
        /// </summary>
        public DelegateCommand LibraryItemDown { get; private set; }

        public ProjectPropertiesViewModel(
            ILanguageService languageService,
            ILogService logService,
            IGDSPromptService calvobexPromptService,
            GplProject project,
            string[] availableLibraryProjects,
            string[] availableEntryMethods) 
            : base(languageService, logService)
        {
            this.calvobexPromptService = calvobexPromptService;
            this.project = project;
            this.availableLibraryProjects = availableLibraryProjects;

            this.EntryMethods = new ExtendedObservableCollection<string>();
            this.EntryMethods.AddRange(availableEntryMethods);
            // Writes the field rather than the property, so loading the initial value does not
            // mark the dialog modified.
            this.startingMethod = project.EntryPoint;

            this.Files = new ExtendedObservableCollection<string>();
            // Only file names are kept; OnAccept passes these names back unchanged, as the dialog
            // offers no way to edit files.
            foreach (var file in project.Files)
            {
                this.Files.Add(file.Name);
            }

            this.Libraries = new ExtendedObservableCollection<string>();
            this.Libraries.AddRange(project.ProjectLibraries);
            
            // Commands are created before SelectedLibraryIndex is assigned, because a changed
            // value makes its setter call UpdateCommandStates on them.
            InitializeCommands();

            // Selects the first library when any exist, otherwise -1 so Delete, Up and Down start
            // disabled.
            this.SelectedLibraryIndex = this.Libraries.Any() ? 0 : -1;
        }

        private void InitializeCommands()
        {
            // Accept stays disabled until some edit sets isModified; nothing in this class sets it
            // back to false.
            AcceptCommand = new DelegateCommand(OnAccept, () => isModified);
            CancelCommand = new DelegateCommand(OnCancel);

            LibraryItemAdd = new DelegateCommand(OnLibraryItemAdd);
            LibraryItemDelete = new DelegateCommand(OnLibraryItemDelete, CanLibraryItemDelete);
            LibraryItemUp = new DelegateCommand(OnLibraryItemUp, CanLibraryItemUp);
            LibraryItemDown = new DelegateCommand(OnLibraryItemDown, CanLibraryItemDown);
        }

        private void UpdateCommandStates()
        {
            AcceptCommand.RaiseCanExecuteChanged();
            LibraryItemDelete.RaiseCanExecuteChanged();
            LibraryItemUp.RaiseCanExecuteChanged();
            LibraryItemDown.RaiseCanExecuteChanged();
        }

        private void OnAccept()
        {
            // Writes the edited entry method, the libraries in their current order and the file
            // names back to the project, then reports acceptance.
            project.UpdateProperties(StartingMethod, Libraries.ToArray(), Files.ToArray(), true);
            this.SelectionMode?.Invoke(true);
        }

        private void OnCancel()
        {
            // Reports rejection only; the project is left untouched.
            this.SelectionMode?.Invoke(false);
        }

        private bool CanLibraryItemDown()
        {
            var index = this.SelectedLibraryIndex;
            // Down needs a following item: with 3 libraries, indices 0 and 1 qualify, while index
            // 2 and -1 do not.
            return index >= 0 && index < this.Libraries.Count - 1;
        }

        private void OnLibraryItemDown()
        {
            var index = this.SelectedLibraryIndex;
            if (index < 0) { return; }

            this.Libraries.Move(index, index + 1);
            this.isModified = true;
            this.UpdateCommandStates();
        }

        private bool CanLibraryItemUp()
        {
            // Up needs a preceding item, so both index 0 and the -1 of no selection are excluded.
            return this.SelectedLibraryIndex >= 1;
        }

        private void OnLibraryItemUp()
        {
            var index = this.SelectedLibraryIndex;
            if (index < 0) { return; }

            this.Libraries.Move(index, index - 1);
            this.isModified = true;
            this.UpdateCommandStates();
        }

        private bool CanLibraryItemDelete()
        {
            return this.SelectedLibraryIndex >= 0;
        }

        /// <summary>
        /// Removes the selected library and marks the dialog modified; the selection index itself
        /// is not changed here.
        /// </summary>
        private void OnLibraryItemDelete()
        {
            var index = this.SelectedLibraryIndex;
            if (index < 0) { return; }

            this.Libraries.RemoveAt(index);
            this.isModified = true;
            this.UpdateCommandStates();
        }

        private void OnLibraryItemAdd()
        {
            // When the prompt returns false, the method returns without touching the list or the
            // modified flag.
            if (!this.calvobexPromptService.ShowNewProjectLibraryUI(this.availableLibraryProjects, out var selectedLibrary))
            {
                return;
            }

            this.Libraries.Add(selectedLibrary);
            // The new library is appended and selected, so with two existing libraries it lands at
            // index 2 and Up becomes available.
            this.SelectedLibraryIndex = this.Libraries.Count - 1;
            this.isModified = true;
            this.UpdateCommandStates();
        }
    }
}
