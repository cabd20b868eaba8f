using System.IO;
using System.Linq;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps
{
    /// <summary>
    /// First page of the CAD import: the model file, the files that belong with it (materials) and
    /// the name and category the new resource is listed under.
    /// </summary>
    internal class StepCadFileSelection : StepBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private string sourceFileName;
        /// <summary>
        /// Starts empty rather than null, so bindings and callers can enumerate it before any pick.
        /// </summary>
        private string[] additionalFileNames = new string[0];
        private string friendlyName;
        private string selectedCategory;

        public string SourceFileName
        {
            get => sourceFileName;
            private set
            {
                if (UpdateValue(value, ref sourceFileName))
                {
                    // The file name is offered as the friendly name until the user types one.
                    if (string.IsNullOrEmpty(FriendlyName))
                        FriendlyName = Path.GetFileNameWithoutExtension(value);
                    // Next also depends on the friendly name, so it is rechecked on both changes.
                    UpdateNextAvailable();
                }
            }
        }

        public string[] AdditionalFileNames
        {
            get => additionalFileNames;
            private set => UpdateValue(value, ref additionalFileNames);
        }

        public string FriendlyName
        {
            get => friendlyName;
            set
            {
                if (UpdateValue(value, ref friendlyName))
                    UpdateNextAvailable();
            }
        }

        /// <summary>Category typed or picked from the categories in use.</summary>
        public string SelectedCategory
        {
            get => selectedCategory;
            set => UpdateValue(value, ref selectedCategory);
        }

        public string[] Categories { get; private set; }

        public DelegateCommand SelectFileCommand { get; private set; }

        public DelegateCommand SelectAdditionalFilesCommand { get; private set; }

        public StepCadFileSelection(ILanguageService languageService, ILogService logService, IGeneralPromptService generalPromptService, VisualResourceManager visualResourceManager)
            : base(languageService, logService, nameof(StepCadFileSelection) + "Template")
        {
            this.generalPromptService = generalPromptService;
            // Read once at construction: empty categories dropped, each listed once, sorted.
            // Resources added later are not offered.
            Categories = visualResourceManager.AvailableResources.Select(r => r.Category)
                .Where(c => !string.IsNullOrEmpty(c)).Distinct().OrderBy(c => c).ToArray();

            Title = Translate("CALVOBEX_ImportCadView_StepCadFileSelection_Title");
            Instructions = Translate("CALVOBEX_ImportCadView_StepCadFileSelection_Instructions");

            SelectFileCommand = new DelegateCommand(OnSelectFile);
            // Material files are offered only after a model file is chosen; OnSelectFile raises
            // the change.
            SelectAdditionalFilesCommand = new DelegateCommand(OnSelectAdditionalFiles, () => !string.IsNullOrEmpty(SourceFileName));
        }

        private void OnSelectFile()
        {
            // Single selection, so files[0] is the picked model file.
            if (generalPromptService.SelectFile("CALVOBEX_ImportCadView_SelectFile_Title", new[] { "CALVOBEX_ImportCadView_WavefrontFile" },
                new[] { ".obj" }, ".obj", false, out string[] files))
            {
                SourceFileName = files[0];
                SelectAdditionalFilesCommand.RaiseCanExecuteChanged();
            }
        }

        private void OnSelectAdditionalFiles()
        {
            // Multiple selection. A new pick replaces the earlier list rather than adding to it.
            if (generalPromptService.SelectFile("CALVOBEX_ImportCadView_SelectFile_Title", new[] { "CALVOBEX_ImportCadView_MaterialFile" },
                new[] { ".mtl" }, ".mtl", true, out string[] files))
            {
                AdditionalFileNames = files;
            }
        }

        private void UpdateNextAvailable()
        {
            // File.Exists gives false for null, so Next stays off until a file is chosen. The
            // check runs only when the file or name changes, so a file deleted later is not
            // noticed here.
            IsNextAvailable = File.Exists(SourceFileName) && !string.IsNullOrWhiteSpace(FriendlyName);
        }
    }
}
