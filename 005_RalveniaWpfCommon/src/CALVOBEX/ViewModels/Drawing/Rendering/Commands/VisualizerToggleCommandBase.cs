/*
 * Abstract base for visualizer commands shown as toggle buttons, holding an on/off state that is
 * cleared to false whenever the command's availability changes.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public abstract class VisualizerToggleCommandBase : VisualizerCommandBase
    {
        public override string ControlTemplateName => "Template_VisualizerCommand_ToggleButton";

        private bool toggleState;
        public bool ToggleState { get => toggleState; set => UpdateValue(value, ref toggleState); }

        protected VisualizerToggleCommandBase(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService) : base(logService, languageService, visualizerService) { }

        protected override void OnAvailabilityChanged()
        {
            // The reset happens before the base handler runs, so that handler already sees the
            // cleared state.
            ToggleState = false;

            base.OnAvailabilityChanged();
        }
    }
}
