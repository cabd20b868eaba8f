/*
 * Removes protection from a .gpp or .ppc file chosen by the user and writes the result next to the
 * source, as a background command. OnBeforeExecution prompts for the file and asks the protection
 * service for the file type and output name. It then prompts for the password and, if the output
 * file exists, asks to overwrite it and deletes it. OnExecute uses the values these steps store in
 * fields. After unprotection succeeds, the user is notified through the dispatcher.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class UnprotectFileCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProtectionService protectionService;
        private readonly IWorkingSource workingSource;

        /// <summary>
        /// Set by OnBeforeExecution and read by OnExecute and NotifyUnprotected, so they hold the
        /// values of the latest run.
        /// </summary>
        private string sourceFile;
        private string sourceFilePassword;
        private string destinationFileName;
        private string destinationFilePath;

        public UnprotectFileCommand(
            ILogService logService,
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            IProtectionService protectionService,
            IWorkingSource workingSource
            )
            : base(logService)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.protectionService = protectionService;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning;
        }

        protected override bool OnBeforeExecution()
        {
            string[] selectedFiles;
            // Filters and extensions pair by position: the first filter key goes with .gpp and the
            // second with .ppc, and .gpp is the default.
            string[] filters = new[]
            {
                "CALVOBEX_ProtectedCodeFile",
                "CALVOBEX_ProtectedPacFile"
            };
            string[] extensions = new string[]
            {
                ".gpp",
                ".ppc"
            };
            if (!calvoBexPromptService.SelectFile("CALVOBEX_UnprotectFileCommand_Title", filters, extensions, ".gpp", false, out selectedFiles))
            {
                return false;
            }
            // Only the first selected file is used.
            this.sourceFile = selectedFiles.First();
            string protectedFileType;
            // The output file name comes from the protection service, not from the source file's
            // name.
            this.protectionService.GetProtectedFileDetails(sourceFile, out protectedFileType, out destinationFileName);
            if (!calvoBexPromptService.ShowUnprotectionUI(sourceFile, protectedFileType, out sourceFilePassword))
            {
                return false;
            }

            this.destinationFilePath = Path.Combine(Path.GetDirectoryName(sourceFile), destinationFileName);
            if (File.Exists(destinationFilePath))
            {
                if (!calvoBexPromptService.ConfirmOverwriteFile(destinationFileName))
                {
                    return false;
                }
                // The existing output is deleted here, before unprotection starts in OnExecute.
                FileUtils.DeleteFile(this.destinationFilePath);
            }
            
            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                this.protectionService.Unprotect(this.sourceFile, this.destinationFilePath, this.sourceFilePassword);
            }
            catch (ProtectionException e)
            {
                // A protection error becomes an InvalidOperationException carrying the localized
                // text for its code.
                throw new InvalidOperationException(this.languageService.GetLanguageText(e.Code));
            }
          
            // Posted to the application dispatcher rather than called directly. It is reached only
            // when Unprotect did not throw.
            Application.Current.Dispatcher.SafeBeginInvoke(this.NotifyUnprotected);
        }

        private void NotifyUnprotected()
        {
            this.calvoBexPromptService.NotifyFileUnProtected(destinationFileName, sourceFile);
        }
    }
}
