/*
 * Connects to a controller when the user runs the command. The command is available only when four
 * conditions hold: the application is licensed, no connection is open, no background work is
 * running, and the address delegate returns a non-empty string. On execution the address is read
 * again through the same delegate and passed to the connection manager.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ConnectCommand : CommandBase
    {
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly ConnectionManager connectionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<string> getControllerAddress;

        public ConnectCommand(IApplicationLicenseService applicationLicenseService,
                              ConnectionManager connectionManager,
                              IWorkingSource workingSource,
                              Func<string> getControllerAddress)
        {
            this.applicationLicenseService = applicationLicenseService;
            this.connectionManager = connectionManager;
            this.workingSource = workingSource;

            this.getControllerAddress = getControllerAddress;
        }

        protected override bool OnCanExecute()
        {
            return applicationLicenseService.IsLicensed && !connectionManager.IsConnected && !workingSource.IsRunning && !string.IsNullOrEmpty(getControllerAddress());
        }

        protected override void OnExecute()
        {
            // The connection state can change after CanExecute was last evaluated, so an already
            // open connection makes execution a no-op rather than a second Connect call.
            if (connectionManager.IsConnected)
            {
                return;
            }

            // The address is fetched now rather than cached, so the current value from the owner
            // is used.
            var address = getControllerAddress();

            connectionManager.Connect(address);
        }
    }
}
