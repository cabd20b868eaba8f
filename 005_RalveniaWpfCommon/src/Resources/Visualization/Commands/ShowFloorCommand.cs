/*
 * Toggles floor visibility by keeping the command's ToggleState and the scene's ShowFloor flag in
 * step. The toggle state starts from the scene and afterwards is only flipped by this command.
 * Each flip is written back to the scene.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    /// <summary>
    /// Visualizer command to toggle the visibility of the default floor
    /// </summary>
    public class ShowFloorCommand : VisualizerToggleCommandBase
    {
        /// <summary>
        /// No availability check is overridden here, so the command relies on whatever its base
        /// class reports.
        /// </summary>
        public ShowFloorCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_floor.png";
            Description = Translate("CALVOBEX_VisualizerControl_ShowFloor");
            ShortName = Translate("CALVOBEX_VisualizerControl_ShowFloor_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
            Scope = VisualizerCommandScope.ContextMenu;

            // If the scene is null at construction, the toggle starts on, matching a visible floor
            // by default.
            ToggleState = VisualizerContext.VisualizerProperties.Scene?.ShowFloor ?? true;
        }

        /// <summary>
        /// Scene is checked for null here, as in the constructor.
        /// </summary>
        protected override void OnExecute()
        {
            // A missing scene leaves ToggleState unchanged, so a later click still flips from the
            // same value.
            var scene = VisualizerContext.VisualizerProperties.Scene;
            if (scene == null)
            {
                return;
            }

            // The new value is derived from the command's own ToggleState, not read back from the
            // scene: true becomes false, and then ShowFloor is set to false.
            ToggleState = !ToggleState;

            scene.ShowFloor = ToggleState;
        }
    }
}
