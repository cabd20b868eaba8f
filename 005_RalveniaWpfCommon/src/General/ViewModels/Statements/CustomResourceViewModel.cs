using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ralvenia.Wpf.Common.General.ViewModels.Statements
{
    /// <summary>
    /// Edits a working copy of a statement resource. The supplied resource is written only on
    /// accept, which copies every field back unconditionally.
    /// </summary>
    internal class CustomResourceViewModel : ViewModelBase
    {
        #region Private Fields

        private readonly IPromptService promptService;
        private readonly IProtectionService protectionService;
        private readonly StatementResource statementResource;
        private readonly StatementResource editResource;
        private readonly bool isNew;
        private bool isProtected;
        private string protectionDescription;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets the close action.
        /// </summary>
        public Action<bool> Close
        {
            // Get.
            get;
            // Set.
            set;
        }

        /// <summary>
        /// Gets or sets the mode or file updated action.
        /// </summary>
        public Action ModeOrFileUpdated
        {
            // Get.
            get;
            // Set.
            set;
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        public StatementResource Resource
        {
            // Get.
            get
            {
                return editResource;
            }
        }
        
        /// <summary>
        /// Gets whether the resource is protected.
        /// </summary>
        public bool IsProtected
        {
            // Get.
            get
            {
                return isProtected;
            }
            // Private set.
            private set
            {
                if (UpdateValue(value, ref isProtected, nameof(IsProtected)) == true)
                {
                    // IsNotProtected is derived, so it is re-raised only when IsProtected actually
                    // changes.
                    OnPropertyChanged(nameof(IsNotProtected));
                }
            }
        }

        /// <summary>
        /// Gets whether the resource is not protected.
        /// </summary>
        public bool IsNotProtected
        {
            // Get.
            get
            {
                return !IsProtected;
            }
        }

        /// <summary>
        /// Gets the protection description.
        /// </summary>
        public string ProtectionDescription
        {
            // Get.
            get
            {
                return protectionDescription;
            }
            // Private set.
            private set
            {
                UpdateValue(value, ref protectionDescription, nameof(ProtectionDescription));
            }
        }

        /// <summary>
        /// Gets or sets the data as text.
        /// </summary>
        public string DataAsText
        {
            // Get.
            get
            {
                if (editResource.Data == null)
                {
                    return string.Empty;
                }

                // Bytes are decoded as UTF-8. Invalid sequences decode to U+FFFD, so text edits
                // through this property do not keep such bytes as they were.
                return Encoding.UTF8.GetString(editResource.Data);
            }
            // Set.
            set
            {
                // Null or empty text stores an empty array, not null.
                if (string.IsNullOrEmpty(value) == true)
                {
                    editResource.Data = new byte[0];
                }
                else
                {
                    editResource.Data = Encoding.UTF8.GetBytes(value);
                }

                OnPropertyChanged(nameof(DataAsText));
            }
        }

        /// <summary>
        /// Gets the select file command.
        /// </summary>
        public DelegateCommand SelectFileCommand
        {
            // Get.
            get;
            set;
        }

        /// <summary>
        /// Gets the accept command.
        /// </summary>
        public DelegateCommand AcceptCommand
        {
            // Get.
            get;
            set;
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            // Get.
            get;
            set;
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="CustomResourceViewModel"/> instance.
        /// </summary>
        public CustomResourceViewModel(ILanguageService languageService, ILogService logService, IPromptService promptService, IProtectionService protectionService, StatementResource statementResource, bool isNew)
            : base(languageService, logService)
        {
            this.promptService = promptService;
            this.protectionService = protectionService;
            this.statementResource = statementResource;
            this.isNew = isNew;

            // Create a copy of the supplied statement resource.
            string statementResourceSerialized = StatementResource.Serialize(statementResource);

            // Same serialize round-trip copy as the definition editor. The handler keeps accept
            // and the mode callback in step with edits.
            editResource = StatementResource.Deserialize(languageService, logService, statementResourceSerialized);
            editResource.PropertyChanged += EditResource_PropertyChanged;

            // Initialize the protection status.
            InitializeProtectionStatus();
            InitializeCommands();
        }

        /// <summary>
        /// Initializes the protection status.
        /// </summary>
        private void InitializeProtectionStatus()
        {
            // Null or empty data counts as unprotected without calling the service.
            if ((editResource.Data == null) || (editResource.Data.Length == 0))
            {
                IsProtected = false;
            }
            else
            {
                // The protection service works on file paths, so the bytes go to a temp file. The
                // finally block removes it whether or not the check succeeds.
                string tempFile = FileUtils.GetTempFile(".tmp");

                try
                {
                    // Write file to allow protection check.
                    File.WriteAllBytes(tempFile, editResource.Data);

                    // Load protection description.
                    protectionService.GetProtectedFileDetails(tempFile, out string label, out _);

                    IsProtected = true;
                    ProtectionDescription = label;
                }
                catch
                {
                    // Any failure while writing or checking marks the data as unprotected.
                    // ProtectionDescription is not cleared here, so it keeps any earlier label.
                    IsProtected = false;
                }
                finally
                {
                    // Remove temp file.
                    FileUtils.DeleteFile(tempFile);
                }
            }
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            AcceptCommand = new DelegateCommand(() => OnAccept(), () => CanAccept());
            CancelCommand = new DelegateCommand(() => OnCancel());
            SelectFileCommand = new DelegateCommand(() => OnSelectFile());
        }

        /// <summary>
        /// Handles the select file event.
        /// </summary>
        private void OnSelectFile()
        {
            // Prompt for file.
            if (promptService.SelectFile("CALVOBEX_CustomResourceViewModel_ResourceFile_Title", new[] { "CALVOBEX_CustomResourceViewModel_GplFile", "CALVOBEX_CustomResourceViewModel_GppFile" }, new[] { ".gpl", ".gpp" }, ".gpl", false, out string[] files) == false)
            {
                return;
            }
            
            // Detached while several properties change, so the handler does not fire once per
            // property. The finally block re-attaches it even if reading throws, and
            // ModeOrFileUpdated is invoked once explicitly.
            editResource.PropertyChanged -= EditResource_PropertyChanged;

            try
            {
                // The prompt is called with multi-select off, and only the first returned path is
                // used.
                string file = files.First();

                // Load file.
                editResource.Data = File.ReadAllBytes(file);

                // Update mode (if required).
                if (Path.GetExtension(file) == ".gpp")
                {
                    // The extension compare is case-sensitive, so only a lower-case ".gpp"
                    // switches the mode. A ".gpl" file leaves the current mode unchanged.
                    editResource.Mode = ResourceMode.GoldenPackage;
                }

                editResource.FileName = Path.GetFileName(file);

                // Update protection status.
                InitializeProtectionStatus();

                ModeOrFileUpdated?.Invoke();
            }
            finally
            {
                editResource.PropertyChanged += EditResource_PropertyChanged;
            }

            // Raised after re-attaching so the text view shows the new bytes.
            OnPropertyChanged(nameof(DataAsText));
            AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether the command can accept.
        /// </summary>
        /// <returns>Whether the command can accept.</returns>
        private bool CanAccept()
        {
            // Checked if any properties have been changed.
            bool changed = ((statementResource.Name != editResource.Name) ||
                            (statementResource.Author != editResource.Author) ||
                            (statementResource.Description != editResource.Description) ||
                            (statementResource.Category != editResource.Category) ||
                            (statementResource.Mode != editResource.Mode) ||
                            (statementResource.FileName != editResource.FileName) ||
                            (IsDataEqual() == false));

            // Check if all required fields have values.
            bool valuesSet = (((editResource.Mode == ResourceMode.GoldenPackage) && (string.IsNullOrEmpty(editResource.FileName) == false)) || (editResource.Mode == ResourceMode.GoldenLibrary));
            
            // A file name is required only in GoldenPackage mode; GoldenLibrary needs none, and
            // any other mode never passes. Category is not required here.
            valuesSet = (valuesSet &&
                         (string.IsNullOrEmpty(editResource.Name) == false) &&
                         (string.IsNullOrEmpty(editResource.Author) == false) &&
                         (string.IsNullOrEmpty(editResource.Description) == false) &&
                         (editResource.Data.Length >= 0));

            return (changed && valuesSet);
        }

        /// <summary>
        /// Handles the accept event.
        /// </summary>
        private void OnAccept()
        {
            // Copy any changed values to the original resource.
            statementResource.Name = editResource.Name;
            statementResource.Author = editResource.Author;
            statementResource.Description = editResource.Description;
            statementResource.Category = editResource.Category;
            statementResource.Data = editResource.Data;
            statementResource.Mode = editResource.Mode;
            statementResource.FileName = editResource.FileName;

            // Accept is enabled only after a change, so every accepted edit of an existing
            // resource raises the version.
            if (isNew == false)
            {
                // Update version number.
                statementResource.VersionNumber++;
            }

            // Close dialog.
            Close?.Invoke(true);
        }

        /// <summary>
        /// Handles the cancel event.
        /// </summary>
        private void OnCancel()
        {
            // Close dialog.
            Close?.Invoke(false);
        }

        /// <summary>
        /// Determines whether the data is equal.
        /// </summary>
        /// <returns>Whether data is equal.</returns>
        private bool IsDataEqual()
        {
            // Byte-by-byte comparison; a length difference alone means changed.
            if ((statementResource.Data == null) || (editResource.Data == null))
            {
                return (statementResource.Data == editResource.Data);
            }

            if (statementResource.Data.Length != editResource.Data.Length)
            {
                return false;
            }

            for (int i = 0; i < statementResource.Data.Length; i++)
            {
                if (statementResource.Data[i] != editResource.Data[i])
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Handles the edit resource property changed event.
        /// </summary>
        private void EditResource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Update command execution.
            AcceptCommand.RaiseCanExecuteChanged();

            // Mode changes made in the UI trigger the callback here; file selection invokes it
            // itself while this handler is detached.
            if (e.PropertyName == nameof(StatementResource.Mode))
            {
                ModeOrFileUpdated?.Invoke();
            }
        }

        #endregion Constructors
    }
}
