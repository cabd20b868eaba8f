/*
 * Sends the robot to its home position through the jog control manager, and is enabled only when
 * no work is running, the connection is up and jogging is in idle mode.
 */
using Ralvenia.Common.Core.Util;
using Communication = Ralvenia.Common.Communication;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class HomeRobotCommand : CommandBase
    {
        private readonly Communication.Managers.Connection.ConnectionManager connectionManager;
        private readonly Communication.Managers.JogControl.JogControlManager jogControlManager;
        private readonly IWorkingSource workingSource;

        public HomeRobotCommand(Communication.Managers.Connection.ConnectionManager connectionManager,
            Communication.Managers.JogControl.JogControlManager jogControlManager,
            IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;
            this.jogControlManager = jogControlManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            // All three conditions must hold; for example, a connected robot in idle mode still
            // disables the command while the work source reports it is running.
            return (workingSource.IsRunning == false) && connectionManager.IsConnected && jogControlManager.IsIdleMode;
        }

        protected override void OnExecute()
        {
            // No conditions are rechecked here; the enable rules live only in OnCanExecute.
            jogControlManager.HomeRobot();
        }
    }
}
