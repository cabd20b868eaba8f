/*
 * Pulls the controller's data log through DataLogManager, either into a .pdl file the user picks
 * or, when saveToFile is false, with no path given. The command is enabled only while connected,
 * with a log available, no logging active and no background work running.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogTransferCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IWorkingSource workingSource;
        private readonly ConnectionManager connectionManager;
        private readonly DataLogManager dataLogManager;
        /// <summary>
        /// This is fixed at construction, so a given instance always runs in the same mode.
        /// </summary>
        private readonly bool saveToFile;

        public DataLogTransferCommand(ILanguageService languageService, IGDSPromptService calvoBexPromptService, IWorkingSource workingSource, ConnectionManager connectionManager, DataLogManager dataLogManager, bool saveToFile)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.workingSource = workingSource;
            this.connectionManager = connectionManager;
            this.dataLogManager = dataLogManager;
            this.saveToFile = saveToFile;
        }

        protected override bool OnCanExecute()
        {
            return connectionManager.IsConnected && !dataLogManager.Status.IsActive && dataLogManager.Status.IsLogAvailable && !workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            if (saveToFile)
            {
                // Cancelling the output file dialog aborts the transfer before any pull.
                if (!calvoBexPromptService.SelectOutputFile("CALVOBEX_DataLogUploadCommand_Title", new string[] { "CALVOBEX_DataLogUploadCommand_CommandFile" }, new string[] { ".pdl" }, ".pdl", string.Empty, out string filePath))
                    return;

                dataLogManager.PullDataLog(filePath);
            }
            else
            {
                dataLogManager.PullDataLog();
            }
        }
    }
}
