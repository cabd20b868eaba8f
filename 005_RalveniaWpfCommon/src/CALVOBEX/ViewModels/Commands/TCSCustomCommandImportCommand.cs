/*
 * Imports a TCS custom command from a .custom file the user picks. Unlike export and delete,
 * CanExecute needs only an open connection and no running work, because nothing has to be
 * selected. OnExecute shows an open-file dialog and passes the first chosen path to CommandImport.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.TCS;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;
    using System.Linq;

    internal class TCSCustomCommandImportCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        public TCSCustomCommandImportCommand(
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager,
            TCSManager tCSManager,
            IWorkingSource workingSource)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.tCSManager = tCSManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            var isConnected = this.connectionManager.IsConnected;
            var isReady = !this.workingSource.IsRunning;
            var canExecute = isConnected && isReady;
            return
                canExecute;
        }

        protected override void OnExecute()
        {
            // The single filter and extension entries restrict the dialog to .custom files. A
            // false return means cancel and nothing is imported.
            if (!this.calvoBexPromptService.SelectFile(
                "CALVOBEX_TCSCustomCommandImportCommand_Title",
                new[]
                {
                    "CALVOBEX_TCSCustomCommand_CommandFile",
                },
                new[]
                {
                    ".custom",
                },
                ".custom",
                false,
                out var fileNames))
            {
                return;
            }

            // Only the first returned path is imported. First throws if the prompt reports success
            // with an empty list.
            var fileName = fileNames.First();
            this.tCSManager.CommandImport(fileName);
        }

        #endregion
    }
}
