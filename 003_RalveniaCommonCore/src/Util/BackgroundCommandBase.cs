using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// A command whose work (OnExecute) runs on a background thread. OnBeforeExecution runs first
    /// on the caller's thread (for prompts) and can cancel. While the work runs IsRunning is true
    /// and the command cannot run again. Exceptions from the work are logged and reported through
    /// OnErrorDetected and ErrorDetected.
    /// </summary>
    public abstract class BackgroundCommandBase : NotifierBase, ICommand
    {
        private readonly ILogSource logSource;
        private readonly SynchronizationContext context;
        private bool isRunning;

        protected BackgroundCommandBase(ILogService logService)
        {
            logSource = logService.GetLogSource(GetType().Name);
            context = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler<Exception> ErrorDetected;

        /// <summary>The parameter of the latest CanExecute or Execute call.</summary>
        protected object CommandParameter { get; private set; }

        public bool IsRunning
        {
            get { return isRunning; }
            private set
            {
                if (UpdateValue(value, ref isRunning))
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        public bool CanExecute(object parameter = null)
        {
            CommandParameter = parameter;
            return !IsRunning && OnCanExecute();
        }

        /// <summary>
        /// Starts the work when the command can run and OnBeforeExecution agrees; returns at once.
        /// </summary>
        public void Execute(object parameter = null)
        {
            if (!CanExecute(parameter) || !OnBeforeExecution())
            {
                return;
            }

            IsRunning = true;
            Task.Run(() =>
            {
                try
                {
                    OnExecute();
                }
                catch (Exception ex)
                {
                    logSource.Log(ex, GetType().Name);
                    OnErrorDetected(ex);
                }
                finally
                {
                    IsRunning = false;
                }
            });
        }

        public void RaiseCanExecuteChanged()
        {
            CommandUtils.Raise(context, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        protected abstract bool OnCanExecute();

        protected abstract void OnExecute();

        /// <summary>Runs on the caller's thread before the work; false cancels it.</summary>
        protected virtual bool OnBeforeExecution()
        {
            return true;
        }

        protected virtual void OnErrorDetected(Exception ex)
        {
            ErrorDetected?.Invoke(this, ex);
        }

        /// <summary>The same as Wait.</summary>
        protected bool WaitCondition(Func<bool> condition, int timeout)
        {
            return Wait(condition, timeout);
        }
    }
}
