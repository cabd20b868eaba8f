using System;
using System.Windows;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Resources.Process
{
    /// <summary>
    /// Runs the work a process dispatches on the user interface thread, queued behind the work
    /// already waiting there, so the process's events and command states reach the views on
    /// their own thread. An exception from the work is logged, not thrown on.
    /// </summary>
    public class WpfProcessDispatcher : IProcessDispatcher
    {
        public void Dispatch(Action action)
        {
            Application.Current.Dispatcher.SafeBeginInvoke(action);
        }
    }
}
