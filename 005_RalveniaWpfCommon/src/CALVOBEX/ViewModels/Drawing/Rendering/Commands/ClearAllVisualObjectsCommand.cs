/*
 * Empties the ProjectData and Resources collections of the currently selected virtual display
 * after the user confirms. Nothing happens when no display is selected or the prompt service
 * returns false.
 */
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Removes all visual objects in scene that was rendered by the visualizer.
    /// </summary>
    public class ClearAllVisualObjectsCommand : VisualizerCommandBase
    {
        #region Private Fields

        /// <summary>
        /// Asks the user to confirm, and is given the display's name.
        /// </summary>
        private readonly IGDSPromptService calvoBexPromptService = null;
        private readonly VirtualDisplayManager virtualDisplayManager = null;

        #endregion

        #region Construction

        public ClearAllVisualObjectsCommand(Ralvenia.Common.Core.Logging.ILogService logService, Ralvenia.Common.Core.Language.ILanguageService languageService, IGDSPromptService calvoBexPromptService, IVisualizerService visualizerService, VirtualDisplayManager virtualDisplayManager)
            : base(logService, languageService, visualizerService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.virtualDisplayManager = virtualDisplayManager;

            // Sets the icon path and the translated texts shown for the command; Category groups
            // it with the scene commands.
            ImageName = "iconshock/eraser.png";
            Description = Translate("CALVOBEX_VisualizerControl_RemoveAllProjectData");
            ShortName = Translate("CALVOBEX_VisualizerControl_RemoveAllProjectData_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The confirmation is requested only after a display is found, so no prompt appears when
        /// nothing is selected. The display is read once, and both of its collections are cleared
        /// without further checks.
        /// </summary>
        protected override void OnExecute()
        {
            // Virtual Display
            VirtualDisplay selectedDisplay = virtualDisplayManager.SelectedDisplay;

            // Null check
            if (selectedDisplay == null)
                return;

            // Do user want to clear
            if (!calvoBexPromptService.ConfirmClearVisualScene(selectedDisplay.Name, true, true))
                return;

            // Clear
            selectedDisplay.ProjectData.Clear();
            selectedDisplay.Resources.Clear();
        }
        #endregion
    }
}
