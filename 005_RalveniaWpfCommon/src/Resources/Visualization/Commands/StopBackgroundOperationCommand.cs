using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    /// <summary>
    /// Command to cancel the running background operation
    /// </summary>
    public class StopBackgroundOperationCommand : VisualizerCommandBase
    {
        public StopBackgroundOperationCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "stop.ico";
            Description = Translate("CALVOBEX_VisualizerControl_StopBackgroundOperation");
            ShortName = Translate("CALVOBEX_VisualizerControl_StopBackgroundOperation_ShortName");
        }

        /// <summary>
        /// Derived classes should override this method to check if the command is available
        /// </summary>
        protected override void OnCheckAvailability()
        {
            IsAvailable = VisualizerContext.IsBackgroundOperationRunning;
        }

        protected override void OnExecute()
        {
            VisualizerContext.CancelProcess();
        }
    }
}
