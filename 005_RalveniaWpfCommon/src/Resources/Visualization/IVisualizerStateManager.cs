using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Defines the contract for a visualizer state manager.
    /// </summary>
    public interface IVisualizerStateManager : IDisposable
    {
        #region Data Model

        /// <summary>
        /// Checks whether this manager can handle the drop. Call it before Process.
        /// </summary>
        bool CanProcess(DragEventArgs args);

        /// <summary>
        /// Handles a drop that CanProcess accepted.
        /// </summary>
        void Process(DragEventArgs args);

        #endregion Data Model
    }
}
