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
    public abstract class BackgroundCommandBase : CommandBase
    {
        private readonly ILogSource logSource;
        private bool isRunning;

        protected BackgroundCommandBase(ILogService logService)
        {
            logSource = logService.GetLogSource(GetType().Name);
        }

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

        public override bool CanExecute(object parameter = null)
        {
            return !IsRunning && base.CanExecute(parameter);
        }

        /// <summary>
        /// Starts the work when the command can run and OnBeforeExecution agrees; returns at once.
        /// </summary>
        public override void Execute(object parameter = null)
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

        protected abstract override bool OnCanExecute();

        protected abstract override void OnExecute();

        /// <summary>Runs on the caller's thread before the work; false cancels it.</summary>
        protected virtual bool OnBeforeExecution()
        {
            return true;
        }

        /// <summary>The same as Wait.</summary>
        protected bool WaitCondition(Func<bool> condition, int timeout)
        {
            return Wait(condition, timeout);
        }
    }
}
