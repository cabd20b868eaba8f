/*
 * Turns robot power off through the jog control manager. The command is enabled only while a
 * connection is open and the working source isn't running. OnExecute itself checks nothing and
 * calls DisablePower directly.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DisableRobotPowerCommand : CommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly JogControlManager jogControlManager;
        private readonly IWorkingSource workingSource;

        public DisableRobotPowerCommand(ConnectionManager connectionManager, JogControlManager jogControlManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;
            this.jogControlManager = jogControlManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            // Both conditions must hold; if either one fails, the command is disabled.
            return
                !workingSource.IsRunning &&
                connectionManager.IsConnected;
        }

        protected override void OnExecute()
        {
            jogControlManager.DisablePower();
        }
    }
}
