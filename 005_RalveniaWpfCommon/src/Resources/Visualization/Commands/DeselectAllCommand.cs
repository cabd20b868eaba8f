/*
 * A context-menu command that clears the scene's current selection. It is available only when at
 * least one object is selected.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using Ralvenia.Common.Core.Drawing;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class DeselectAllCommand : VisualizerCommandBase
    {
        public DeselectAllCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_deselect_all.png";
            Description = Translate("CALVOBEX_VisualizerControl_DeselectAll");
            ShortName = Translate("CALVOBEX_VisualizerControl_DeselectAll_ShortName");
            Scope = VisualizerCommandScope.ContextMenu;
        }

        protected override void OnCheckAvailability()
        {
            // Re-evaluated by the availability check, so an empty selection disables the command.
            IsAvailable = VisualizerContext.VisualizerProperties.Scene.SelectedVisualObjects.Length > 0;
        }

        protected override void OnExecute()
        {
            // The array is read once before the loop.
            VisualObjectBase[] selectedVisualObjects = VisualizerContext.VisualizerProperties.Scene.SelectedVisualObjects;

            foreach (VisualObjectBase selectedVisualObject in selectedVisualObjects)
            {
                // Each object is removed by its own RemoveSelection call with a one-element array,
                // not by a single call for the whole set.
                VisualizerContext.VisualizerProperties.Scene.RemoveSelection(new VisualObjectBase[] { selectedVisualObject });
            }
        }
    }
}
