using System;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: ShowScanControllersCommand

    /// <summary>
    /// Command to scan for controllers and connect to the selected one.
    /// </summary>
    internal class ShowScanControllersCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // the application must be licensed
            if (!this.applicationLicenseService.IsLicensed)
                return false;

            // any running operations must be complete 
            if (this.workingSource.IsRunning)
                return false;

            // must not be connected
            if (this.connectionManager.IsConnected)
                return false;

            return true;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The enabled check allows this only when disconnected, so this is normally true and
            // the dialog starts scanning by itself.
            bool autoScan = !this.connectionManager.IsConnected;

            // Cancelling the dialog leaves the address and connection unchanged.
            if (this.calvobexPromptService.ShowScanControllersUI(autoScan, out var address))
            {
                // The address is stored before connecting so it is kept even if the connection
                // fails.
                this.setAddressFunction(address);
                connectionManager.Connect(address);
            }
        }

        #endregion

        #region Private Fields

        private readonly IApplicationLicenseService applicationLicenseService;

        private readonly IGDSPromptService calvobexPromptService;

        private readonly ConnectionManager connectionManager;

        private readonly IWorkingSource workingSource;

        private readonly Action<string> setAddressFunction;

        #endregion

        #region Constructors

        public ShowScanControllersCommand(IApplicationLicenseService applicationLicenseService, IGDSPromptService calvobexPromptService, ConnectionManager connectionManager, IWorkingSource workingSource, Action<string> setAddressFunction)
        {
            this.applicationLicenseService = applicationLicenseService;

            this.calvobexPromptService = calvobexPromptService;

            this.connectionManager = connectionManager;

            this.workingSource = workingSource;

            this.setAddressFunction = setAddressFunction;
        }

        #endregion
    }

    #endregion
}
