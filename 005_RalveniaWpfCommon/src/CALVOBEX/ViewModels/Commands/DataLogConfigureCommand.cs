/*
 * Opens the data log configuration dialog. The command is offered only while connected, with no
 * data log collection active and the working source not running.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogConfigureCommand : CommandBase
    {
        private readonly IWorkingSource workingSource;
        private readonly IGDSPromptService  calvoBexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly DataLogManager dataLogManager;

        public DataLogConfigureCommand( IWorkingSource workingSource,
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager,
            DataLogManager dataLogManager)
        {
            this.workingSource = workingSource;
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.dataLogManager = dataLogManager;
        }

        /// <summary>
        /// All three conditions must hold. For example, when connected but with a collection
        /// active, this returns false, so configuration cannot start during a collection.
        /// </summary>
        protected override bool OnCanExecute() => connectionManager.IsConnected && !dataLogManager.Status.IsActive
            && !workingSource.IsRunning;

        protected override void OnExecute()
        {
            calvoBexPromptService.ShowDataLogConfigurationUI();
        }
    }
}
