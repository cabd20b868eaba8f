/*
 * Exports the selected object finder template as a zip archive. OnBeforeExecution asks for an
 * output path, suggests "<template>.zip", and stores the path in outputFileName. OnExecute creates
 * a temporary folder with a "Cache" subfolder. It copies the parts of the engine's "/Cache"
 * directory that belong to the template into that subfolder, through the vision file manager
 * connection, and then zips the subfolder to the chosen path. The temporary folder is deleted and
 * outputFileName is cleared in a finally block, so a later run must ask for a path again.
 */
using System;
using System.IO;
using System.IO.Compression;

using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Common.Communication.Managers.Files;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class ExportObjectFinderTemplateCommand : ExportCommandBase
    {

        #region Services
        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly VisionFileManagerConnection visionFileManagerConnection;
        private readonly IWorkingSource workingSource;
        #endregion

        #region Sources
        private readonly Func<ObjectFinderTemplateInformation> selectedTemplateSource;
        #endregion

        #region Backing Fields

        /// <summary>
        /// Carries the path chosen in OnBeforeExecution to OnExecute. It is reset to empty after
        /// every execution, whether the export succeeds or fails.
        /// </summary>
        private string outputFileName;
        #endregion

        #region Properties
        public bool IsConnected { get { return communicationService.IsConnected; } }
        /// <summary>
        /// Returns only the template name, or null when nothing is selected.
        /// </summary>
        private string SelectedTemplate { get { return selectedTemplateSource()?.Name; } }
        #endregion

        #region Constructor
        public ExportObjectFinderTemplateCommand(ILogService logService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workingSource, FileManager fileManager, Func<ObjectFinderTemplateInformation> selectedTemplateSource)
            :base( logService)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workingSource = workingSource;
            this.selectedTemplateSource = selectedTemplateSource;
            // Takes the first VisionFileManagerConnection among the file manager's connections.
            // This is null if there is none.
            visionFileManagerConnection = fileManager.FileConnections.FirstOrDefault(fc => fc is VisionFileManagerConnection) as VisionFileManagerConnection;
        }
        #endregion

        #region Methods - Protected
        protected override bool OnCanExecute()
        {
            return IsConnected && !workingSource.IsRunning && !string.IsNullOrEmpty(SelectedTemplate);
        }

        protected override bool OnBeforeExecution()
        {
            string destinationFileName;
            if (!GetFileName(SelectedTemplate, out destinationFileName)) { return false; }
            outputFileName = destinationFileName;
            return true;            
        }

        protected override void OnExecute()
        {
            var template = SelectedTemplate;
            // This local copy shadows the field, so the finally block can clear the field while
            // the export still uses the path.
            var outputFileName = this.outputFileName;
            if (string.IsNullOrEmpty(template)) { return; }
            if (string.IsNullOrEmpty(outputFileName)) { return; }

            var folder = FileUtils.CreateTempFolder();
            try
            {
                var cacheFolder = Path.Combine(folder, "Cache");
                Directory.CreateDirectory(cacheFolder);
                var baseFinderFolder = "/Cache/Finder/";
                var baseFinderTemplateFolder = "/Cache/Finder/" + template + "/";
                var baseFolder = "/Cache";
                // Filters entries during the backup. Files are kept if they are inside
                // "/Cache/Finder/<template>/" or if their base name equals the template name: for
                // template "Bolt", "Bolt.template.xml" is kept. Directories are kept if they are
                // exactly "/Cache" or "/Cache/Finder", or if they are anything under the
                // template's own folder.
                Func<string, bool,  bool>  include = (name, isDirectory) =>
                {
                   if (!isDirectory) return  IsFileInFolder(baseFinderTemplateFolder, name) || DoesFileNameBaseMatch(template, name);
                    return DoesFolderMatch(baseFolder, name, true) ||
                        DoesFolderMatch(baseFinderFolder, name, true) ||
                        DoesFolderMatch(baseFinderTemplateFolder, name, false);
                };

                // Copies the filtered contents of the engine's "/Cache" into the local
                // cacheFolder.
                visionFileManagerConnection.BackupDirectory(cacheFolder, baseFolder, "Cache", true, include);
                // ZipFile.CreateFromDirectory throws if the destination file already exists, so
                // any earlier file at that path is deleted first.
                FileUtils.DeleteFile(outputFileName);
                ZipFile.CreateFromDirectory(cacheFolder, outputFileName);
            }
            finally
            {
                FileUtils.DeleteDirectory(folder);
                this.outputFileName = string.Empty;
            }
        }


        private bool GetFileName(string templateName, out string fileName)
        {
            return visionPromptService.SelectOutputFile("PV_ExportObjectFinderTemplateCommand_Title", new string[] { "PV_ExportObjectFinderTemplateCommand_Title" }, new string[] {".zip" }, ".zip", templateName + ".zip" , out fileName);             
        }

        #endregion

    }
}
