/*
 * Base view model that queues actions onto the WPF application dispatcher, logs their exceptions,
 * and stops queuing once disposed.
 */
using System;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;


namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public class ViewModelBase : PropertyNotifierBase, IDisposable
    {
        private bool isDisposed = false;

        public ViewModelBase(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            
        }
        protected void BeginInvoke(Action action)
        {
            // The flag is checked only when queuing, so work queued before disposal still runs.
            if (isDisposed)
                return;

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Logged rather than rethrown, so a failing action does not surface on the
                    // dispatcher thread.
                    LogException(ex);
                }
            }));
        }
        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            // Overrides should call this base method so BeginInvoke stops queuing work.
            isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion
    }
}
