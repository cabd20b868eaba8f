using System;
using System.Linq;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Settings.Resources
{
    /// <summary>
    /// Edits the category and friendly name of a visual resource; the categories already in use
    /// are offered for the category. SelectionMode receives true on accept and false on cancel.
    /// </summary>
    public class EditVisualResourceViewModel : ViewModelBase
    {
        private string category;
        private string friendlyName;

        /// <summary>The categories of the available resources, each once.</summary>
        public string[] Categories { get; private set; }

        public string Category
        {
            get => category;
            set => UpdateValue(value, ref category);
        }

        public string FriendlyName
        {
            get => friendlyName;
            set
            {
                if (UpdateValue(value, ref friendlyName))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public EditVisualResourceViewModel(ILanguageService languageService, ILogService logService, VisualResourceManager visualResourceManager)
            : base(languageService, logService)
        {
            Categories = visualResourceManager.AvailableResources.Select(r => r.Category)
                .Where(c => !string.IsNullOrEmpty(c)).Distinct().OrderBy(c => c).ToArray();
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => !string.IsNullOrWhiteSpace(FriendlyName));
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}
