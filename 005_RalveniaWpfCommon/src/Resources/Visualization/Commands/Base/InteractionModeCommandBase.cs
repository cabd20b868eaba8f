using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base
{
    /// <summary>
    /// Base class for scene interactiom mode commands
    /// </summary>
    public abstract class InteractionModeCommandBase : VisualizerToggleCommandBase
    {
        /// <summary>
        /// When true, the command is unavailable and shown unchecked while no display is active.
        /// </summary>
        private readonly bool requireActiveDisplay;
        private readonly InteractionMode interactionMode;

        /// <summary>
        /// Constructor for the command
        /// </summary>
        /// <param name="logService"></param>
        /// <param name="languageService"></param>
        /// <param name="visualizerContext"></param>
        /// <param name="requireActiveDisplay">True if the command should require an active display so it only has context when a display is active</param>
        /// <param name="interactionMode">The interaction mode enumeration that this command will apply when executed</param>
        public InteractionModeCommandBase(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext, bool requireActiveDisplay, InteractionMode interactionMode)
            : base(logService, languageService, visualizerContext)
        {
            this.requireActiveDisplay = requireActiveDisplay;
            this.interactionMode = interactionMode;

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraMode");
        }

        /// <summary>
        /// ToggleState is recomputed from the current mode, so a mode set elsewhere is still shown
        /// correctly.
        /// </summary>
        protected override void OnCheckAvailability()
        {
            // Both the state and availability are reset here, so a stale checked state is not
            // shown.
            if (requireActiveDisplay && VisualizerContext.ActiveDisplay == null)
            {
                ToggleState = false;
                IsAvailable = false;
                return;
            }

            IsAvailable = true;
            ToggleState = VisualizerContext.VisualizerProperties.InteractionMode == interactionMode;
        }

        /// <summary>
        /// Running it again in the active mode does nothing. It never switches the mode off, so the
        /// commands behave like radio buttons.
        /// </summary>
        protected override void OnExecute()
        {
            if (VisualizerContext.VisualizerProperties.InteractionMode != interactionMode)
            {
                VisualizerContext.VisualizerProperties.InteractionMode = interactionMode;
                ToggleState = true;
            }
        }
    }
}
