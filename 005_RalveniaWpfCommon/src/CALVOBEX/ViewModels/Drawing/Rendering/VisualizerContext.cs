/*
 * Bundles the log service, visualizer service and Wavefront file manager passed in at construction
 * and exposes them with private setters. Disposing the context disposes only the visualizer
 * service; the log service and file manager are left to their own owners.
 */
using System;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering
{
    /// <summary>
    /// Context for holding access points in the ApplicationContext
    /// </summary>
    public class VisualizerContext : IDisposable
    {
        public ILogService LogService { get; private set; }
        public IVisualizerService VisualizerService { get; private set; }
        public IWavefrontFileManager WavefrontFileManager { get; private set; }

        /// <summary>
        /// The arguments are stored as given, with no null checks.
        /// </summary>
        public VisualizerContext(ILogService logService, IVisualizerService visualizerService, IWavefrontFileManager wavefrontFileManager)
        {
            this.LogService = logService;
            this.VisualizerService = visualizerService;
            this.WavefrontFileManager = wavefrontFileManager;
        }

        #region IDisposable Support 
        // Based on https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.100).aspx

        public void Dispose()
        {
            // Disposing the visualizer service disposes its managers and commands too.
            this.VisualizerService.Dispose();
        }

        #endregion

    }
}
