using System;
using System.Threading;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// Calls an action again and again on its own thread between Start and Stop, waiting
    /// Interval ms between calls. Refresh cuts the current wait short. Exceptions from the
    /// action are logged and polling goes on.
    /// </summary>
    public class BackgroundMonitor
    {
        private readonly ILogSource logSource;
        private readonly Action action;
        private readonly object lockObject = new object();
        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private Thread thread;
        private bool stopRequested;

        public BackgroundMonitor(ILogService logService, Action action)
        {
            logSource = logService.GetLogSource("BackgroundMonitor");
            this.action = action;
            Interval = 1000;
        }

        /// <summary>The wait between calls, in ms.</summary>
        public int Interval { get; set; }

        /// <summary>Starts polling; does nothing when already started.</summary>
        public void Start()
        {
            lock (lockObject)
            {
                if (thread != null)
                {
                    return;
                }

                stopRequested = false;
                thread = new Thread(Run) { IsBackground = true, Name = "BackgroundMonitor" };
                thread.Start();
            }
        }

        /// <summary>
        /// Stops polling. Unless called from the action itself, this waits for a running call to
        /// end, so no call follows the return.
        /// </summary>
        public void Stop()
        {
            Thread running;
            lock (lockObject)
            {
                running = thread;
                thread = null;
                stopRequested = true;
            }

            if (running != null)
            {
                wakeUp.Set();
                if (running != Thread.CurrentThread)
                {
                    running.Join();
                }
            }
        }

        /// <summary>Makes the next call happen now instead of after the rest of the wait.</summary>
        public void Refresh()
        {
            wakeUp.Set();
        }

        private void Run()
        {
            while (true)
            {
                lock (lockObject)
                {
                    if (stopRequested || thread != Thread.CurrentThread)
                    {
                        return;
                    }
                }

                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    logSource.Log(ex, "BackgroundMonitor");
                }

                wakeUp.WaitOne(Interval);
            }
        }
    }
}
