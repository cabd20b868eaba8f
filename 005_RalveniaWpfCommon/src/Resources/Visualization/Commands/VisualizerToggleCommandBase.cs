/*
 * Visualizer command rendered through a toggle-button template, keeping an on/off state that the
 * base class's UpdateValue stores and that resets to off on every availability change.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands {
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public abstract class VisualizerToggleCommandBase : VisualizerCommandBase {
        private bool toggleState;

        public override string ControlTemplateName => "Template_VisualizerCommand_ToggleButton";

        public bool ToggleState {
            get => this.toggleState;
            // Writes pass the property name to UpdateValue instead of assigning the field
            // directly.
            set =>
                this.UpdateValue( value, ref this.toggleState, nameof( this.ToggleState ) );
        }

        protected VisualizerToggleCommandBase( ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext ) : base( logService, languageService, visualizerContext ) {
        }

        protected override void OnAvailabilityChanged() {
            // Cleared before the base call, so a command that loses or regains availability
            // restarts unpressed.
            this.ToggleState = false;
            base.OnAvailabilityChanged();
        }
    }
}
