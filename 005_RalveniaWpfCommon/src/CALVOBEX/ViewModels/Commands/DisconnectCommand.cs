/*
 * Disconnects from the controller through the connection manager. It is enabled only when the
 * application is licensed, the getIsRunning delegate reports false, and a connection exists.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using System;


namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    class DisconnectCommand : CommandBase
    {
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly ConnectionManager connectionManager;
        private readonly Func<bool> getIsRunning;

        public DisconnectCommand(IApplicationLicenseService applicationLicenseService, ConnectionManager connectionManager, Func<bool> getIsRunning)
        {
            this.applicationLicenseService = applicationLicenseService;
            this.connectionManager = connectionManager;
            this.getIsRunning = getIsRunning;
        }

        protected override bool OnCanExecute()
        {
            // The getIsRunning delegate is called each time, so the result tracks the caller's
            // current state and is not cached.
            return applicationLicenseService.IsLicensed && !getIsRunning() && connectionManager.IsConnected;
        }

        protected override void OnExecute()
        {
            // The connection is checked again at run time because it may have dropped since
            // CanExecute was last evaluated. License and running state are not checked again.
            if (!connectionManager.IsConnected)
            {
                return;
            }

            connectionManager.Disconnect();
        }
    }
}
