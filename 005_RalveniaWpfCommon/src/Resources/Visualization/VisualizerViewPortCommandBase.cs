using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Provides a base class for view-port command actions
    /// </summary>
    public abstract class VisualizerViewPortCommandBase : VisualizerCommandBase
    {
        /// <summary>
        /// Allows for processing the view-port for this command instance
        /// </summary>
        /// <param name="viewPort">The instance of the view-port to process</param>
        protected abstract void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort);

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="logService">The logging service for recording logging messages</param>
        /// <param name="languageService">The language service for supporting language operations</param>
        /// <param name="visualizerContext">The visualizer context to apply for this command action</param>
        protected VisualizerViewPortCommandBase(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext) : base(logService, languageService, visualizerContext)
        {
        }

        /// <summary>
        /// Executes the view-port processing for this command instance
        /// </summary>
        /// <param name="viewPort">The view-port to process</param>
        public void ProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            // Failures in the derived view-port handling are logged and swallowed, so the caller
            // never learns whether processing succeeded.
            try
            {
                // The view-port is passed through unchecked; null handling is left to the
                // override.
                OnProcessViewPort(viewPort);
            }
            catch (Exception ex)
            {
                // Logged under the source named after the concrete command type.
                Log(ex);
            }
        }
    }
}
