using System;
using System.Collections.Generic;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection
{
    /// <summary>
    /// Asks the name and kind of a new project file, or a new name for an existing one. The name
    /// and the extension are kept apart; FullFileName joins them ("Main" and "gpl" give "Main.gpl").
    /// </summary>
    public class NewProjectObjectViewModel : ViewModelBase
    {
        private readonly IGplNameService gplNameService;
        private string newName;
        private string newExtension;
        private GplFileType selectedFileType;
        private bool canChangeFileType;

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
                {
                    // FullFileName is derived from the name, so it is raised as well.
                    OnPropertyChanged(nameof(FullFileName));
                    AcceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Extension without the dot.</summary>
        public string NewExtension
        {
            get => newExtension;
            set
            {
                if (UpdateValue(value, ref newExtension))
                    OnPropertyChanged(nameof(FullFileName));
            }
        }

        /// <summary>
        /// The name is trimmed but the extension is not. " Main " with "gpl" gives "Main.gpl". An
        /// empty extension gives "Main" with no dot.
        /// </summary>
        public string FullFileName => string.IsNullOrEmpty(NewExtension) ? NewName?.Trim() : NewName?.Trim() + "." + NewExtension;

        public List<GplFileType> AvailableFileTypes { get; private set; }

        /// <summary>Choosing a kind gives the new file that kind's extension.</summary>
        public GplFileType SelectedFileType
        {
            get => selectedFileType;
            set
            {
                // The extension follows the kind only while CanChangeFileType is set. Otherwise
                // NewExtension keeps whatever was last set.
                if (UpdateValue(value, ref selectedFileType) && CanChangeFileType)
                    NewExtension = GetExtension(value);
            }
        }

        public bool CanChangeFileType
        {
            get => canChangeFileType;
            set
            {
                // Turning this on applies the current kind's extension at once. Turning it off
                // leaves the extension as it is.
                if (UpdateValue(value, ref canChangeFileType) && value)
                    NewExtension = GetExtension(SelectedFileType);
            }
        }

        public NewProjectObjectViewModel(ILanguageService languageService, ILogService logService, IGplNameService gplNameService,
            bool allowCodeFiles, bool allowScenes)
            : base(languageService, logService)
        {
            this.gplNameService = gplNameService;
            newName = string.Empty;
            // The extension stays empty until a kind is applied through one of the setters.
            newExtension = string.Empty;

            // Object and Sequence are always offered. Code leads the list and Scene ends it, each
            // only when allowed.
            AvailableFileTypes = new List<GplFileType>();
            if (allowCodeFiles)
                AvailableFileTypes.Add(GplFileType.Code);
            AvailableFileTypes.Add(GplFileType.Object);
            AvailableFileTypes.Add(GplFileType.Sequence);
            if (allowScenes)
                AvailableFileTypes.Add(GplFileType.Scene);

            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), CanAccept);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        /// <summary>The extension GplFile.GetFileType maps back to the kind.</summary>
        private static string GetExtension(GplFileType kind)
        {
            switch (kind)
            {
                case GplFileType.Code: return "gpl";
                case GplFileType.Object: return "gpo";
                case GplFileType.Sequence: return "flow";
                case GplFileType.Scene: return "scene";
                // An unknown kind gives no extension, so FullFileName gets no dot.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The extension and kind play no part in whether the dialog can be accepted.
        /// </summary>
        private bool CanAccept()
        {
            string name = NewName?.Trim();
            return !string.IsNullOrEmpty(name) && !gplNameService.AnyInvalidCharacters(name) && !gplNameService.IsReservedName(name);
        }
    }
}
