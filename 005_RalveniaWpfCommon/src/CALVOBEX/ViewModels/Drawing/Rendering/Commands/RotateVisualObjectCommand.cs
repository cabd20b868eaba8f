/*
 * Rotate variant of MoveVisualObjectBaseCommand: while its toggle is on, the chosen location,
 * frame or resource link can be rotated about X, Y and Z, and the base class writes each resulting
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
    public class RotateVisualObjectCommand : MoveVisualObjectBaseCommand
    {
        public RotateVisualObjectCommand(ILogService logService, ILanguageService languageService, IKinematicService kinematicService, IVisualizerService visualizerService, IRobotDescriptorContext robotDescriptorContext, GpoDataManager gpoDataManager)
            : base(logService, languageService, kinematicService, visualizerService, robotDescriptorContext, gpoDataManager)
        {
            ImageName = "iconshock/visualizer_rotate_object.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateObject");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateObject_ShortName");
        }
        /// <summary>
        /// Called by the base class after the object is chosen and before its pose is cached;
        /// enables all three rotation axes.
        /// </summary>
        protected override void InitializeSelectedVisual(VisualObjectBase visualObject)
        {
            visualObject.CanRotateX = true;
            visualObject.CanRotateY = true;
            visualObject.CanRotateZ = true;
        }
        /// <summary>
        /// Called on toggle-off, deselection or re-execution; clears all three axes
        /// unconditionally.
        /// </summary>
        protected override void UnInitializeSelectedVisual(VisualObjectBase visualObject)
        {
            visualObject.CanRotateX = false;
            visualObject.CanRotateY = false;
            visualObject.CanRotateZ = false;
        }
    }
}
