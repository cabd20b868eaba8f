/*
 * Declares a disposable, change-notifying visualizer context exposing a log service, visualizer
 * properties, a wavefront model manager and a settable active display, plus a way to start or
 * cancel a background operation.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Defines the contract for the visualizer context.
    /// </summary>
    public interface IVisualizerContext : IDisposable, INotifyPropertyChanged
    {
        #region Properties

        ILogService LogService { get; }

        bool IsBackgroundOperationRunning { get; }

        IVisualizerProperties VisualizerProperties { get; }

        IWavefrontFileManager WavefrontFileManager { get; }

        #endregion Properties

        #region Data Model

        VisualDisplay ActiveDisplay { get; set; }

        /// <summary>
        /// Background work goes through this method, with CancelProcess and
        /// IsBackgroundOperationRunning as its companions.
        /// </summary>
        void Process(VisualizerContextBackgroundOperation operation);

        void CancelProcess();

        #endregion Data Model
    }
}
