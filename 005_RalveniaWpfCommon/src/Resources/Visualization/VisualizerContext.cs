/*
 * Coordinates a visualizer: it owns the VisualizerProperties that hold the camera, scene and
 * command list, and runs at most one long operation at a time on a background executor. The start
 * and end of each run trigger a recheck of command availability on the WPF dispatcher, as does a
 * change of the active display. On construction, a fixed set of default commands is created and
 * registered, and the camera is reset once.
 */
using System;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    public class VisualizerContext : NotifierBase, IVisualizerContext
    {
        private readonly ILanguageService languageService;
        private readonly BackgroundExecutor backgroundExecutor;
        /// <summary>
        /// Guards the check-and-start in Process so two callers cannot both see the executor idle
        /// and start operations.
        /// </summary>
        private readonly object lockObject;

        private VisualDisplay activeDisplay;
        /// <summary>
        /// Set when an operation is started and cleared when it finishes, so CancelProcess has a
        /// target only while one is running.
        /// </summary>
        private VisualizerContextBackgroundOperation currentOperation;

        public ILogService LogService { get; private set; }
        public bool IsBackgroundOperationRunning => backgroundExecutor.IsRunning;
        public IVisualizerProperties VisualizerProperties { get; private set; }
        public IWavefrontFileManager WavefrontFileManager { get; private set; }

        public VisualDisplay ActiveDisplay
        {
            get => activeDisplay;
            set
            {
                if(UpdateValue(value, ref activeDisplay))
                {
                    VisualizerProperties.UpdateCommandAvailability();
                }
            }
        }

        public VisualizerContext(ILogService logService, ILanguageService languageService, IWavefrontFileManager wavefrontFileManager)
        {
            LogService = logService;
            this.languageService = languageService;
            WavefrontFileManager = wavefrontFileManager;
            lockObject = new object();
            VisualizerProperties = new VisualizerProperties(logService, languageService);
            backgroundExecutor = new BackgroundExecutor(logService);
            // Both callbacks rerun command availability, so commands can reflect whether a
            // background operation is in progress.
            backgroundExecutor.ExecutionStarted = () => RefreshCommandStates();
            backgroundExecutor.ExecutionCompleted = () => RefreshCommandStates();
            AddDefaultCommands();
        }


        /// <summary>
        /// T must have a public constructor taking the log service, language service and this
        /// context in that order, because Activator looks for that signature. The command is added
        /// to the collection before it is returned, so callers can configure it afterwards.
        /// </summary>
        public T AddCommand<T>() where T : VisualizerCommandBase
        {
            var command = (T)Activator.CreateInstance(typeof(T), LogService, languageService, this);
            VisualizerProperties.AddCommand(command);
            return command;
        }

        public void Process(VisualizerContextBackgroundOperation operation)
        {
            lock(lockObject)
            {
                // A request made while another operation runs is dropped without running, queuing
                // or an error.
                if(backgroundExecutor.IsRunning)
                {
                    return;
                }

                currentOperation = operation;
                backgroundExecutor.BeginInvoke(
                    () =>
                    {
                        try
                        {
                            currentOperation.Process();
                        }
                        finally
                        {
                            // Cleared in finally so a throwing operation does not leave a stale
                            // target for CancelProcess.
                            currentOperation = null;
                        }
                    });
            }
        }

        public void CancelProcess()
        {
            // Does nothing when no operation is running; otherwise it asks the running operation
            // to cancel itself.
            currentOperation?.Cancel();
        }

        public void Dispose() => VisualizerProperties.Dispose();

        /// <summary>
        /// Registration order is the order of the Commands collection. The two separators get
        /// different left margins.
        /// </summary>
        private void AddDefaultCommands()
        {
            // The reset command is executed right away so the camera starts from its reset
            // position.
            AddCommand<ResetCameraCommand>().Execute();
            AddCommand<ChangeCameraDisplayCommand>();
            AddCommand<SeparatorCommand>().Margin = new System.Windows.Thickness(1, 0, 4, 0);
            AddCommand<DefaultModeCommand>();
            AddCommand<PanModeCommand>();
            AddCommand<RotateModeCommand>();
            AddCommand<ZoomModeCommand>();
            AddCommand<ObjectSelectionModeCommand>();
            AddCommand<SurfaceSelectionModeCommand>();
            AddCommand<EdgeSelectionModeCommand>();
            AddCommand<PointSelectionModeCommand>();
            AddCommand<AreaSelectionModeCommand>();
            AddCommand<SeparatorCommand>().Margin = new System.Windows.Thickness(2, 0, 4, 0);
            AddCommand<ZoomInCommand>();
            AddCommand<ZoomOutCommand>();
            AddCommand<PanPositiveXCommand>();
            AddCommand<PanNegativeXCommand>();
            AddCommand<PanPositiveYCommand>();
            AddCommand<PanNegativeYCommand>();
            AddCommand<RotatePositiveXCommand>();
            AddCommand<RotateNegativeXCommand>();
            AddCommand<RotatePositiveYCommand>();
            AddCommand<RotateNegativeYCommand>();
            AddCommand<RotatePositive90XCommand>();
            AddCommand<RotateNegative90XCommand>();
            AddCommand<RotatePositive90YCommand>();
            AddCommand<RotateNegative90YCommand>();
        }

        private void RefreshCommandStates()
        {
            // Background callbacks run off the UI thread, so the availability check is queued onto
            // the application dispatcher.
            System.Windows.Application.Current.Dispatcher.SafeBeginInvoke(VisualizerProperties.UpdateCommandAvailability);
        }
    }
}
