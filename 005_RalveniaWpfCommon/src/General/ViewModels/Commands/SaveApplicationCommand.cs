/*
 * Runs a supplied sequence of save commands one after another, each invoked on the WPF dispatcher.
 * For those that are background commands, it waits until they stop running before starting the
 * next. The sequence is fetched afresh from the delegate on every execution.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class SaveApplicationCommand : BackgroundCommandBase
    {
        private readonly Func<IEnumerable<CommandBase>> saveCommands;

        public SaveApplicationCommand(ILogService logService, Func<IEnumerable<CommandBase>> saveCommands)
            : base(logService)
        {
            this.saveCommands = saveCommands;
        }

        protected override bool OnCanExecute() => true;

        protected override void OnExecute()
        {
            foreach (CommandBase command in saveCommands())
            {
                ExecuteOnUIThread(command);

                BackgroundCommandBase backgroundCommand = command as BackgroundCommandBase;
                if (backgroundCommand != null)
                {
                    // The ordering depends on this wait: without it, the next save could start
                    // while this background command is still running.
                    Wait(() => backgroundCommand.IsRunning == false, 10000);
                }
            }
        }

        private void ExecuteOnUIThread(CommandBase command)
        {
            Action action = () => command.Execute(null);
            Application.Current.Dispatcher.SafeInvoke(action);
        }
    }
}
