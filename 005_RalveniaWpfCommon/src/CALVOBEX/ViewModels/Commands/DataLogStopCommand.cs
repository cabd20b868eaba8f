/*
 * Stops the active data log collection through the data log manager, guarded by the connection,
 * collection and working-source state.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogStopCommand : CommandBase
    {
        private readonly IWorkingSource workingSource;
        private readonly ConnectionManager connectionManager;
        private readonly DataLogManager dataLogManager;

        public DataLogStopCommand( IWorkingSource workingSource,
            ConnectionManager connectionManager,
            DataLogManager dataLogManager)
        {
            this.workingSource = workingSource;
            this.connectionManager = connectionManager;
            this.dataLogManager = dataLogManager;
        }

        /// <summary>
        /// This differs from the configure and trigger commands only in requiring Status.IsActive.
        /// While connected and not running, exactly one side is enabled: stop, or configure and
        /// trigger.
        /// </summary>
        protected override bool OnCanExecute() => connectionManager.IsConnected && dataLogManager.Status.IsActive && !workingSource.IsRunning;

        protected override void OnExecute()
        {
            dataLogManager.StopCollection();
        }
    }
}
