/*
 * Primes the data log manager's trigger while connected, with no collection active and the working
 * source not running.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogTriggerCommand : CommandBase
    {
        private readonly IWorkingSource workingSource;
        private readonly ConnectionManager connectionManager;
        private readonly DataLogManager dataLogManager;

        public DataLogTriggerCommand( IWorkingSource workingSource,
            ConnectionManager connectionManager,
            DataLogManager dataLogManager)
        {
            this.workingSource = workingSource;
            this.connectionManager = connectionManager;
            this.dataLogManager = dataLogManager;
        }

        /// <summary>
        /// Same condition as the configure command. It is never true while a collection is active,
        /// so this command and the stop command are not enabled together.
        /// </summary>
        protected override bool OnCanExecute() => connectionManager.IsConnected && !dataLogManager.Status.IsActive
            && !workingSource.IsRunning;

        protected override void OnExecute()
        {
            dataLogManager.PrimeTrigger();
        }
    }
}
