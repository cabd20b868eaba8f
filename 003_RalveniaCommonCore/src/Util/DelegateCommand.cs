using System;
using System.Threading;
using System.Windows.Input;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// A command that runs the given action; the optional function tells whether it may run
    /// (always, when none is given). CanExecuteChanged is raised on the synchronization context
    /// the command was made on (the UI thread for view models), whatever thread calls
    /// RaiseCanExecuteChanged. An exception from the action goes to ErrorDetected when it has
    /// handlers, and is thrown on otherwise.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;
        private readonly SynchronizationContext context;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
            context = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler<Exception> ErrorDetected;

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            if (!CanExecute())
            {
                return;
            }

            try
            {
                execute();
            }
            catch (Exception ex) when (ErrorDetected != null)
            {
                ErrorDetected(this, ex);
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CommandUtils.Raise(context, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }
    }

    internal static class CommandUtils
    {
        /// <summary>
        /// Runs the action on the given context, or at once when there is none or it is the
        /// current one.
        /// </summary>
        public static void Raise(SynchronizationContext context, Action action)
        {
            if (context == null || context == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }
    }
}
