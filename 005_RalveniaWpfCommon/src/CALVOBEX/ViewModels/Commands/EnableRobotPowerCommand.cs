/*
 * Turns robot power on through the jog control manager, under the same conditions as the power-off
 * command. It is enabled only while connected and while the working source isn't running.
 * OnExecute makes no checks of its own and calls EnablePower directly.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class EnableRobotPowerCommand : CommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly JogControlManager jogControlManager;
        private readonly IWorkingSource workingSource;

        public EnableRobotPowerCommand(ConnectionManager connectionManager, JogControlManager jogControlManager, IWorkingSource workingSource)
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
            jogControlManager.EnablePower();
        }
    }
}
