/*
 * Wraps work sent to a WPF Dispatcher so that any exception the action throws is caught and passed
 * to a shared log source instead of reaching the dispatcher or the caller. The log source is
 * created once, when a non-null service is first assigned to LogService; until then, exceptions
 * are caught and silently dropped. Every method builds the same try/catch wrapper and differs only
 * in how it is scheduled: synchronous Invoke, queued BeginInvoke, an inline run when already on
 * the dispatcher thread, or BeginInvoke at a chosen priority.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Threading;
    using System.Windows.Threading;
    using Ralvenia.Common.Core.Logging;

    public static class DispatcherExtensions
    {
        private static ILogService logService;

        /// <summary>
        /// Shared by all wrappers and read when an exception is caught. It is null until a non-null
        /// LogService is assigned.
        /// </summary>
        private static ILogSource logSource;

        public static ILogService LogService
        {
            get 
            { 
                return logService;
            }
            set
            {
                // The setter only takes effect once. After a non-null service is stored, later
                // assignments, including null, are ignored. Assigning null first leaves it open
                // for a later real service.
                if (logService != null)
                {
                    return;
                }

                logService = value;

                if (logService != null)
                {
                    logSource = logService.GetLogSource("DispatcherExtensions");
                }
            }
        }

        public static void SafeInvoke(this Dispatcher dispatcher, Action action)
        {
            Action safeAction = new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    logSource?.Log(exception, "");
                }
            });

            // Invoke blocks until the wrapper has run on the dispatcher thread. Because the
            // wrapper catches everything, this call returns normally even when action throws.
            dispatcher.Invoke(safeAction);
        }

        public static void SafeBeginInvoke(this Dispatcher dispatcher, Action action)
        {
            Action safeAction = new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    logSource?.Log(exception, "");
                }
            });

            // Returns at once. The action runs later, at BeginInvoke's default priority.
            dispatcher.BeginInvoke(safeAction);
        }

        public static void SafeBeginInvoke(this Dispatcher dispatcher, Action action, bool allowDirectRun)
        {
            Action safeAction = new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    logSource?.Log(exception, "");
                }
            });

            // On the dispatcher's own thread with allowDirectRun set, the action runs before this
            // method returns and ahead of anything already queued. Otherwise it is queued like the
            // two-argument overload.
            if (allowDirectRun && dispatcher.Thread == Thread.CurrentThread)
            {
                safeAction();
            }
            else
            {
                dispatcher.BeginInvoke(safeAction);
            }
        }

        public static DispatcherOperation SafeBeginInvoke(this Dispatcher dispatcher, Action action, DispatcherPriority priority, params object[] args)
        {
            Action safeAction = new Action(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    logSource?.Log(exception, "");
                }
            });

            // The returned DispatcherOperation lets the caller wait for, re-prioritise or abort
            // the queued wrapper.
            return dispatcher.BeginInvoke(safeAction, priority);
        }
    }
}
