/*
 * Translate variant of MoveVisualObjectBaseCommand: while its toggle is on, the chosen location,
 * frame or resource link can be moved along X, Y and Z, and the base class writes each resulting
 * pose back to the linked data.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class TranslateVisualObjectCommand : MoveVisualObjectBaseCommand
    {
        public TranslateVisualObjectCommand(ILogService logService, ILanguageService languageService, IKinematicService kinematicService, IVisualizerService visualizerService, IRobotDescriptorContext robotDescriptorContext, GpoDataManager gpoDataManager)
            : base(logService, languageService, kinematicService, visualizerService, robotDescriptorContext, gpoDataManager)
        {
            ImageName = "iconshock/visualizer_translate_object.png";
            Description = Translate("CALVOBEX_VisualizerControl_TranslateObject");
            ShortName = Translate("CALVOBEX_VisualizerControl_TranslateObject_ShortName");
        }
        /// <summary>
        /// Called by the base class after the object is chosen and before its pose is cached;
        /// enables all three translation axes.
        /// </summary>
        protected override void InitializeSelectedVisual(VisualObjectBase visualObject)
        {
            visualObject.CanTranslateX = true;
            visualObject.CanTranslateY = true;
            visualObject.CanTranslateZ = true;
        }
        /// <summary>
        /// Called on toggle-off, deselection or re-execution; clears all three axes
        /// unconditionally.
        /// </summary>
        protected override void UnInitializeSelectedVisual(VisualObjectBase visualObject)
        {
            visualObject.CanTranslateX = false;
            visualObject.CanTranslateY = false;
            visualObject.CanTranslateZ = false;
        }
    }
}
