/*
 * Context-menu command that clears the selection by setting IsSelected to false on every object
 * the scene reports as selected, and is offered only while at least one object is selected.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class DeselectAllCommand : VisualizerCommandBase
    {
        public DeselectAllCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService)
        {
            ImageName = "iconshock/visualizer_deselect_all.png";
            Description = Translate("CALVOBEX_VisualizerControl_DeselectAll");
            ShortName = Translate("CALVOBEX_VisualizerControl_DeselectAll_ShortName");
            Scope = VisualizerCommandScope.ContextMenu;
        }
        /// <summary>
        /// An empty selection makes the command unavailable.
        /// </summary>
        protected override void OnCheckAvailability()
        {
            IsAvailable = this.VisualizerService.Scene.SelectedVisualObjects.Length > 0;
        }
        protected override void OnExecute()
        {
            // The array is read once when the loop starts, so deselecting cannot disturb the
            // iteration.
            foreach (var visualObject in VisualizerService.Scene.SelectedVisualObjects)
                visualObject.IsSelected = false;
        }
    }
}
