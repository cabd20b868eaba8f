/*
 * Connects to or disconnects from the controller, choosing by the ConnectionManager's IsConnected
 * state at the moment the command runs; the address comes from getControllerAddress.
 */
using System;

using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Command that connects and disconnects to and from a controller.
    /// </summary>
    internal class ToggleConnectionCommand : CommandBase
    {
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly ConnectionManager connectionManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Read on every check and on every connect, never stored.
        /// </summary>
        private readonly Func<string> getControllerAddress;

        public ToggleConnectionCommand(
            IApplicationLicenseService applicationLicenseService,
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
            // All three conditions must hold, even for disconnecting: without a license, or with
            // an empty address, the command is disabled even while connected.
            return this.applicationLicenseService.IsLicensed
                && !this.workingSource.IsRunning
                && !string.IsNullOrEmpty(this.getControllerAddress());
        }

        protected override void OnExecute()
        {
            // When connected, the command disconnects. Otherwise it reads the address again and
            // passes it to Connect, so an address changed since CanExecute is the one used.
            if (this.connectionManager.IsConnected)
            {
                this.connectionManager.Disconnect();
            }
            else
            {
                var address = this.getControllerAddress();
                this.connectionManager.Connect(address);
            }
        }
    }
}
