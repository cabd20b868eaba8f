using System;
using System.Threading;
using System.Windows.Input;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// A command that runs OnExecute on the caller's thread when OnCanExecute allows it. An
    /// exception from OnExecute goes to OnErrorDetected (and so to ErrorDetected) instead of
    /// escaping into the command binding.
    /// </summary>
    public abstract class CommandBase : NotifierBase, ICommand
    {
        private readonly SynchronizationContext context;

        protected CommandBase()
        {
            context = SynchronizationContext.Current;
        }

        public event EventHandler CanExecuteChanged;

        public event EventHandler<Exception> ErrorDetected;

        /// <summary>The parameter of the latest CanExecute or Execute call.</summary>
        protected object CommandParameter { get; private set; }

        public virtual bool CanExecute(object parameter = null)
        {
            CommandParameter = parameter;
            return OnCanExecute();
        }

        public virtual void Execute(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            try
            {
                OnExecute();
            }
            catch (Exception ex)
            {
                OnErrorDetected(ex);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CommandUtils.Raise(context, () => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Always true unless overridden.</summary>
        protected virtual bool OnCanExecute()
        {
            return true;
        }

        /// <summary>Does nothing unless overridden.</summary>
        protected virtual void OnExecute()
        {
        }

        protected virtual void OnErrorDetected(Exception ex)
        {
            ErrorDetected?.Invoke(this, ex);
        }
    }
}
