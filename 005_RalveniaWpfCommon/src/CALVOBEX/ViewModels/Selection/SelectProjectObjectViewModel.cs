using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Lists the data of the given project files that pass the filter and lets the user pick one.
    /// </summary>
    public class SelectProjectObjectViewModel : ViewModelBase
    {
        private readonly GplFile[] files;
        private GplProjectData selectedItem;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ObservableCollection<GplProjectData> AvailableItems { get; private set; }

        public GplProjectData SelectedItem
        {
            get => selectedItem;
            set
            {
                if (UpdateValue(value, ref selectedItem))
                {
                    OnPropertyChanged(nameof(SelectedFile));
                    AcceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>The file that holds the selected item.</summary>
        public GplFile SelectedFile => SelectedItem == null ? null : files.FirstOrDefault(f => f.Name == SelectedItem.FileName);

        public SelectProjectObjectViewModel(ILanguageService languageService, ILogService logService, GplProject project, GplFile[] files,
            GpoDataManager gpoDataManager, Func<GplProjectData, bool> filter)
            : base(languageService, logService)
        {
            this.files = files ?? new GplFile[0];
            AvailableItems = new ObservableCollection<GplProjectData>(
                this.files.Where(f => f != null).SelectMany(f => GetProjectData(gpoDataManager, project, f)).Where(filter));
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => SelectedItem != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        /// <summary>
        /// The data of a file: the data manager's copy (with unsaved edits) when it holds the
        /// file, else the data read from the project cache.
        /// </summary>
        internal static GplProjectData[] GetProjectData(GpoDataManager gpoDataManager, GplProject project, GplFile file)
        {
            if (gpoDataManager.IsActive(project, file))
                return gpoDataManager.GetProjectData(project, file);

            return ProjectVariableReader.FromText(file.Name, GplProject.ReadFileContents(project, file));
        }
    }
}
