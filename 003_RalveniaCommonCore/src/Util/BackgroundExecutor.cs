using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// Runs actions off the calling thread. With EnableQueue set, actions run one at a time in
    /// the order they were given; otherwise each starts at once on its own worker. An exception
    /// from an action is logged and passed to ErrorDetected.
    /// </summary>
    public class BackgroundExecutor
    {
        private readonly ILogSource logSource;
        private readonly object lockObject = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private bool queueWorkerActive;
        private int runningCount;

        public BackgroundExecutor(ILogService logService)
        {
            logSource = logService.GetLogSource("BackgroundExecutor");
        }

        public bool EnableQueue { get; set; }

        /// <summary>Called on the worker before each action.</summary>
        public Action ExecutionStarted { get; set; }

        /// <summary>Called on the worker after each action, also when it failed.</summary>
        public Action ExecutionCompleted { get; set; }

        public Action<Exception> ErrorDetected { get; set; }

        /// <summary>True while an action runs or waits in the queue.</summary>
        public bool IsRunning
        {
            get
            {
                lock (lockObject)
                {
                    return runningCount > 0 || queue.Count > 0;
                }
            }
        }

        public void BeginInvoke(Action action)
        {
            lock (lockObject)
            {
                if (!EnableQueue)
                {
                    runningCount++;
                    Task.Run(() => RunAndRelease(action));
                    return;
                }

                queue.Enqueue(action);
                if (!queueWorkerActive)
                {
                    queueWorkerActive = true;
                    Task.Run(RunQueue);
                }
            }
        }

        /// <summary>
        /// Waits up to timeout ms for all actions to finish. Returns false if some still run.
        /// </summary>
        public bool Join(int timeout)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            lock (lockObject)
            {
                while (runningCount > 0 || queue.Count > 0)
                {
                    int remaining = timeout - (int)stopwatch.ElapsedMilliseconds;
                    if (remaining <= 0 || !Monitor.Wait(lockObject, remaining))
                    {
                        return runningCount == 0 && queue.Count == 0;
                    }
                }
            }

            return true;
        }

        private void RunQueue()
        {
            while (true)
            {
                Action action;
                lock (lockObject)
                {
                    if (queue.Count == 0)
                    {
                        queueWorkerActive = false;
                        Monitor.PulseAll(lockObject);
                        return;
                    }

                    action = queue.Dequeue();
                    runningCount++;
                }

                RunAndRelease(action);
            }
        }

        private void RunAndRelease(Action action)
        {
            try
            {
                ExecutionStarted?.Invoke();
                action();
            }
            catch (Exception ex)
            {
                logSource.Log(ex, "BeginInvoke");
                ErrorDetected?.Invoke(ex);
            }
            finally
            {
                lock (lockObject)
                {
                    runningCount--;
                    Monitor.PulseAll(lockObject);
                }

                ExecutionCompleted?.Invoke();
            }
        }
    }
}
