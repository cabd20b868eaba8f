using System;
using System.Windows;
using System.Windows.Threading;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Provides a base implementation for state management with a view-port
    /// </summary>
    public abstract class VisualizerStateManagerBase : NotifierBase, IVisualizerStateManager
    {
        /// <summary>
        /// Gets the visualizer context used for this state manager
        /// </summary>
        public IVisualizerContext VisualizerContext { get; private set; }

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="visualizerContext">The visualizer context to apply to this state</param>
        public VisualizerStateManagerBase(IVisualizerContext visualizerContext)
        {
            // Stored as given with no null check; derived managers reach the context through this
            // property.
            VisualizerContext = visualizerContext;
        }

        /// <inheritdoc />
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Derived managers release their resources by overriding Dispose(bool); the base
            // override is empty.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public virtual bool CanProcess(DragEventArgs args)
        {
            // By default every drag is declined, so a manager accepts drops only when it overrides
            // this together with Process.
            return false;
        }

        /// <inheritdoc />
        public virtual void Process(DragEventArgs args)
        {
        }

        /// <summary>
        /// Invokes a given action in the dispatcher thread.
        /// </summary>
        /// <param name="action">The action to invoke.</param>
        /// <param name="alwaysDispatch">
        /// Whether the action should always dispatch the action; or if false, if the current
        /// thread is the main thread then the action will be invoked without using 
        /// the dispatcher.
        /// </param>
        protected void BeginInvoke(Action action, bool alwaysDispatch = true)
        {
            // With alwaysDispatch left true, the action is always queued through SafeBeginInvoke
            // on the application dispatcher rather than run inline.
            if (!alwaysDispatch && Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                action();
            else
                Application.Current.Dispatcher.SafeBeginInvoke(action);
        }
    }
}
