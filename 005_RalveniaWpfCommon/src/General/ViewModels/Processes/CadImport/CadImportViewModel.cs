using System;
using System.IO;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport.Steps;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.CAD;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;

namespace Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport
{
    /// <summary>
    /// CAD import wizard: pick the model file and its name, convert it into a work folder, place its
    /// origin and render a thumbnail. The caller reads the results after Close(true) and imports
    /// the converted files; a cancelled import deletes the work folder.
    /// </summary>
    internal class CadImportViewModel : UIProcess
    {
        private readonly IWavefrontFileManager wavefrontFileManager;
        private readonly ICadImportService cadImportService;
        private readonly StepCadFileSelection fileStep;
        private readonly StepCadPictureView pictureStep;
        private readonly string workFolder = Path.Combine(Path.GetTempPath(), "CadImport", Guid.NewGuid().ToString("N"));
        private CadImportParameters parameters;
        private string modelFile;
        private bool completed;

        /// <summary>Raised for a failed conversion; the view shows it.</summary>
        public event Action<Exception> ErrorDetected;

        public string SourceFileName => fileStep.SourceFileName;
        public string FriendlyName => fileStep.FriendlyName;
        public string SelectedCategory => fileStep.SelectedCategory;
        public GplTransform Position => pictureStep.Position;
        public string[] ConvertedFileNames { get; private set; } = new string[0];
        public string ThumbnailImage { get; private set; } = string.Empty;

        public CadImportViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IGeneralPromptService generalPromptService, IWavefrontFileManager wavefrontFileManager, ICadImportService cadImportService,
            VisualResourceManager visualResourceManager)
            : base(languageService, logService, notificationService)
        {
            this.wavefrontFileManager = wavefrontFileManager;
            this.cadImportService = cadImportService;

            fileStep = new StepCadFileSelection(languageService, logService, generalPromptService, visualResourceManager);
            pictureStep = new StepCadPictureView(languageService, logService, wavefrontFileManager);
            ProcessSteps.Add(fileStep);
            ProcessSteps.Add(pictureStep);
            CurrentStep = fileStep;
        }

        /// <summary>
        /// Leaving the file page converts the model (the wizard stays there when that fails);
        /// leaving the last page renders the thumbnail before the wizard closes.
        /// </summary>
        protected override StepBase GetNextStep()
        {
            if (CurrentStep == fileStep && !Convert())
            {
                return fileStep;
            }

            if (CurrentStep == pictureStep)
            {
                string thumbnail = Path.Combine(workFolder, Path.GetFileNameWithoutExtension(SourceFileName) + ".png");
                ThumbnailImage = pictureStep.ExtractThumbnail(thumbnail) ? thumbnail : string.Empty;
                completed = true;
            }

            return base.GetNextStep();
        }

        private bool Convert()
        {
            Cleanup();
            parameters = new CadImportParameters
            {
                FilePath = SourceFileName,
                AdditionalFilePaths = fileStep.AdditionalFileNames,
                DestinationFolder = workFolder
            };
            cadImportService.StartConvert(parameters);
            // Wait is false both on a timeout and when the request already finished.
            if (!cadImportService.Wait(parameters) && cadImportService.IsProcessing(parameters))
            {
                cadImportService.Cancel(parameters);
                parameters.Error = new TimeoutException();
            }

            if (parameters.Error != null)
            {
                ErrorDetected?.Invoke(parameters.Error);
                return false;
            }

            ConvertedFileNames = Directory.GetFiles(workFolder);
            modelFile = Path.Combine(workFolder, Path.GetFileName(SourceFileName));
            pictureStep.ShowModel(modelFile);
            return true;
        }

        /// <summary>Forgets the shown model and removes the work folder of an earlier conversion.</summary>
        private void Cleanup()
        {
            if (modelFile != null)
            {
                wavefrontFileManager.UnregisterModel(modelFile);
                modelFile = null;
            }

            if (Directory.Exists(workFolder))
            {
                FileUtils.DeleteDirectory(workFolder);
            }
        }

        /// <summary>A completed import leaves the work folder to the caller, who moves its files.</summary>
        protected override void Dispose(bool disposing)
        {
            if (parameters != null && cadImportService.IsProcessing(parameters))
            {
                cadImportService.Cancel(parameters);
            }

            if (!completed)
            {
                Cleanup();
            }
            else if (modelFile != null)
            {
                wavefrontFileManager.UnregisterModel(modelFile);
            }

            base.Dispose(disposing);
        }
    }
}
