/*
 * Protects a file the user picks and writes the result next to it with a new extension.
 * OnBeforeExecution asks for the file, a password and a description, works out the output name,
 * and gets confirmation before deleting an existing output. These values are kept in fields that
 * OnExecute and NotifyProtected read later. OnExecute calls the protection service and turns its
 * error code into localized text carried by an InvalidOperationException. On success it queues a
 * notification on the WPF application dispatcher.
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

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Command to protect a file
    /// </summary>
    internal class ProtectFileCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProtectionService protectionService;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// These four fields are set only by OnBeforeExecution and hold one run's choices until
        /// OnExecute; a later run overwrites them.
        /// </summary>
        private string unprotectedFileName;
        private string protectedFileName;
        private string password;
        private string fileDescription;

        public ProtectFileCommand(
            ILogService logService,
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            IProtectionService protectionService,
            IWorkingSource workingSource) : base(logService)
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
            if (!calvoBexPromptService.SelectFile("CALVOBEX_ProtectFileCommand_Title", new string[] { "CALVOBEX_Protect_AnyFile" }, new string[] { "*" }, "*.*", false, out var selectedFileNames)) return false;
            // Only the first selected file is used.
            unprotectedFileName = selectedFileNames.First();
            var result = calvoBexPromptService.ShowProtectionUI(
                unprotectedFileName,
                out password,
                out fileDescription);
            // Cancelling the protection dialog ends the command before any file is touched.
            if (!result) return false;
            // The extension match is case-insensitive, for example "data.PAC" becomes "data.ppc"
            // while "prog.gpl" becomes "prog.gpp".
            var protectedFileExtension = string.Compare(Path.GetExtension(unprotectedFileName), ".pac", true) == 0
                ? ".ppc"
                : ".gpp";
            protectedFileName = Path.ChangeExtension(unprotectedFileName, protectedFileExtension);
            var unprotectedFile = Path.GetFileName(unprotectedFileName);
            var protectedFile = Path.GetFileName(protectedFileName);
            // An existing output file is deleted only after the user confirms the overwrite;
            // declining cancels the command.
            if (File.Exists(protectedFileName))
            {
                result = calvoBexPromptService.ConfirmOverwriteFile(protectedFile);
                if (!result) return false;
                FileUtils.DeleteFile(protectedFileName);
            }
            return true;
        }

        protected override void OnExecute()
        {
            try
            {
                protectionService.Protect(unprotectedFileName, protectedFileName, password, fileDescription);
            }
            catch (ProtectionException e)
            {
                // The service's error code is looked up in the language service, so the exception
                // message is the localized text for that code.
                throw new InvalidOperationException(languageService.GetLanguageText(e.Code));
            }

            // The notification is queued only when Protect returned without throwing.
            System.Windows.Application.Current.Dispatcher.SafeBeginInvoke(NotifyProtected);
        }

        /// <summary>
        /// Runs on the dispatcher and reports the input and output paths stored in the fields.
        /// </summary>
        private void NotifyProtected()
        {
            calvoBexPromptService.NotifyFileProtected(unprotectedFileName, protectedFileName);
        }
    }
}
