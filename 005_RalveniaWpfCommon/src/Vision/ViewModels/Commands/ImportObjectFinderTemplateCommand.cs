/*
 * Imports an object finder template from a zip archive into the vision engine's cache.
 * OnBeforeExecution asks for the archive and extracts it to a temporary folder. It checks that the
 * folder's manifest has a "Folder" entry, reads the template name from the archive, and asks
 * before overwriting a template with the same name. On success it keeps the folder and name in
 * fields for OnExecute. OnExecute deletes any existing template with that name and restores the
 * extracted folder into "Cache". It then refreshes the engine's template list, waiting for the
 * engine after each step, and always removes the temporary folder and clears both fields.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class ImportObjectFinderTemplateCommand: BackgroundCommandBase
    {

        #region Services
        private readonly ILanguageService languageService;
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly VisionFileManagerConnection visionFileManagerConnection;
        #endregion

        #region Backing Fields

        /// <summary>
        /// archiveFolder and importObjectFinderTemplateName are set together only when
        /// OnBeforeExecution succeeds, and OnExecute clears both in its finally block.
        /// </summary>
        private string archiveFolder;
        private string importObjectFinderTemplateName;
        #endregion

        #region Properties
        public bool IsConnected { get { return communicationService.IsConnected; } }
        #endregion

        #region Constructor
        public ImportObjectFinderTemplateCommand(ILogService logService, ILanguageService languageService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, FileManager fileManager)
            :base( logService)
        {
            this.languageService = languageService;
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            visionFileManagerConnection = fileManager.FileConnections.FirstOrDefault(fc => fc is VisionFileManagerConnection) as VisionFileManagerConnection;
        }
        #endregion

        #region Methods - Protected

        protected override bool OnCanExecute()
        {
            // The command is also disabled when no VisionFileManagerConnection was found in the
            // constructor.
            return IsConnected && !workSource.IsRunning && visionFileManagerConnection != null;
        }
        

        protected override bool OnBeforeExecution()
        {
            string fileName;
            if (!GetFileName( out fileName)) { return false; }

            var folder = FileUtils.CreateTempFolder();
            // This flag is cleared only after every check passes. A thrown exception or an early
            // return both leave it true, so the finally block deletes the extracted folder.
            var deleteFolderOnFailure = true;
            try
            {
                ZipFile.ExtractToDirectory(fileName, folder);
                string folderGuid;
                // A missing or unreadable manifest stops the import with an error in the language
                // service's current text.
                if (!visionFileManagerConnection.GetManifestDetails(folder, "Folder", out folderGuid))
                {
                    throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
                }
                string modelName;
                if (!GetTemplateNameFromArchive(folder, out modelName))
                {
                    throw new InvalidOperationException(languageService.GetLanguageText("Common_FileManager_InvalidManifestFile"));
                }
                // If a template with this name exists (compared ignoring case) and the user
                // declines to overwrite it, the import stops and the extracted files are deleted.
                if (communicationService.ObjectFinderTemplates.Any(oft => string.Compare(oft.Name, modelName, true) == 0) && !visionPromptService.ConfirmObjectFinderTemplateOverwrite(modelName))
                {
                    return false;
                }
                deleteFolderOnFailure = false;
                archiveFolder = folder;
                importObjectFinderTemplateName = modelName;
            }
            finally
            {
                if (deleteFolderOnFailure) { FileUtils.DeleteDirectory(folder); }
            }
            return true;
        }

        protected override void OnExecute()
        {
            var folder = archiveFolder;
            try
            {
                // The existing template is checked again here because the engine's list may have
                // changed since the confirmation.
                var matchingTemplate = communicationService.ObjectFinderTemplates.Any(cm => string.Compare(cm.Name, importObjectFinderTemplateName, true) == 0);

                if (matchingTemplate)
                {
                    communicationService.DeleteObjectFinderTemplate(importObjectFinderTemplateName);
                    // Waits for the engine to finish the delete, up to the 10000 timeout, before
                    // the files are restored over it.
                    Wait(() => { return !communicationService.IsRunning; }, 10000);
                }
                visionFileManagerConnection.RestoreDirectory(folder, "Cache");
                // The list is refreshed only when a template name was recorded by
                // OnBeforeExecution.
                if (!string.IsNullOrEmpty(importObjectFinderTemplateName))
                {
                    communicationService.RefreshObjectFinderTemplates();
                    Wait(() => { return !communicationService.IsRunning; }, 10000);
                }
            }
            finally
            {
                FileUtils.DeleteDirectory(folder);
                importObjectFinderTemplateName = string.Empty;
                archiveFolder = string.Empty;
            }
        }

        private bool GetFileName(out string fileName)
        {
            fileName = string.Empty;
            string[] fileNames;
            var gotFileName = visionPromptService.SelectFile("PV_ImportObjectFinderTemplateCommand_Title", new string[] { "PV_ImportObjectFinderTemplateCommand_Title" }, new string[] {".zip" }, ".zip", false, out fileNames);
            // Only the first selected file is used.
            if (gotFileName) { fileName = fileNames.FirstOrDefault(); }
            return gotFileName;
        }

        /// <summary>
        /// Reads the template name from the first "*.template*" file in the archive's
        /// "Cache/Finder" folder. For example, "Bolt.template.dat" gives "Bolt.template" and then
        /// "Bolt". Directory.GetFiles throws if that folder is missing, and the caller's finally
        /// block then deletes the extraction.
        /// </summary>
        private bool GetTemplateNameFromArchive(string folder, out string modelName)
        {
            modelName = null;
            var files = Directory.GetFiles(Path.Combine(folder, "Cache/Finder"), "*.template*");
            if (files == null || files.Length == 0) { return false; }
            var modelFile = Path.GetFileNameWithoutExtension(files.First());
            var indexOfDot = modelFile.IndexOf(".");
            if (indexOfDot > 0) { modelFile = modelFile.Substring(0, indexOfDot); }
            modelName = modelFile;
            return (!string.IsNullOrEmpty(modelName));
        }
        #endregion
    }
}
