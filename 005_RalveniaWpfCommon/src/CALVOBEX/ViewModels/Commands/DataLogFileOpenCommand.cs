/*
 * Loads data log files into the DataLogManager. It takes the paths from the command parameter when
 * that is a non-empty string array, and otherwise asks the user to pick .pdl files. The command is
 * disabled while the working source is running.
 */
using System.Linq;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogFileOpenCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly DataLogManager dataLogManager;
        private readonly IWorkingSource workingSource;

        public DataLogFileOpenCommand(ILanguageService languageService, IGDSPromptService calvoBexPromptService, DataLogManager dataLogManager, IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.dataLogManager = dataLogManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            string[] filePaths = null;
            // A parameter of any other type leaves filePaths null, which falls through to the file
            // dialog.
            if (CommandParameter != null)
                filePaths = CommandParameter as string[];

            if (filePaths == null || !filePaths.Any())
            {
                // Cancelling the dialog ends the command without reading anything.
                if (!calvoBexPromptService.SelectFile("CALVOBEX_DataLogFileOpenCommand_Title", new string[] { "CALVOBEX_DataLogFile" }, new string[] { ".pdl" }, ".pdl", true, out filePaths))
                    return;
            }

            dataLogManager.ReadLogFiles(filePaths);
        }
    }
}
