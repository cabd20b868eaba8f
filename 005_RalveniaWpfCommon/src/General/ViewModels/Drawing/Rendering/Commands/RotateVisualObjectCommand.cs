/*
 * Provides the rotate variant of the move command by placing a rotation manipulator, enabled on X,
 * Y and Z, around the selected visual and keeping the two in sync. When the user turns the
 * manipulator, its scene pose is turned into a pose relative to the visual's parent and assigned
 * to the visual, which makes the base command save it. When the base reports a location or parent
 * change, the manipulator is moved to the parent pose combined with the visual's pose. One
 * manipulator instance is built in the constructor, then added to and removed from the scene for
 * each selected visual.
 */
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class RotateVisualObjectCommand : MoveVisualObjectBaseCommand
    {
        private readonly IWavefrontFileManager wavefrontFileManager;
        private readonly RotationVisualObject rotationObject;

        /// <summary>
        /// Target of the manipulator. It is cleared on release, so manipulator events that arrive
        /// afterwards are ignored.
        /// </summary>
        private VisualObjectBase visualObjectBeingMoved;

        public RotateVisualObjectCommand(
            ILogService logService,
            ILanguageService languageService,
            IKinematicService kinematicService,
            IVisualizerContext visualizerContext,
            IRobotDescriptorContext robotDescriptorContext,
            IWavefrontFileManager wavefrontFileManager,
            GpoDataManager gpoDataManager,
            VisualDisplayDataManager visualDisplayDataManager)
            : base(logService, languageService, kinematicService, visualizerContext, robotDescriptorContext, gpoDataManager, visualDisplayDataManager)
        {
            this.wavefrontFileManager = wavefrontFileManager;

            //Set up class members
            ImageName = "iconshock/visualizer_rotate_object.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateObject");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateObject_ShortName");

            this.rotationObject = new RotationVisualObject(0);

            //Enable the X,Y and Z axes
            rotationObject.CanRotateX = true;
            rotationObject.CanRotateY = true;
            rotationObject.CanRotateZ = true;
        }
        protected override void InitializeSelectedVisual(VisualObjectBase visualObject)
        {
            // Stored before the handler below is subscribed, so the handler can find its target.
            this.visualObjectBeingMoved = visualObject;

            //Add the Rotation Visual to the Scene
            VisualizerUtils.InitializeRotationObject(this.wavefrontFileManager, this.rotationObject, visualObject);

            VisualizerContext.VisualizerProperties.Scene.AddVisualObject(this.rotationObject);

            //Subscribe to Property Changed to handle user moving object
            this.rotationObject.PropertyChanged += TranslationObject_PropertyChanged;
        }

        protected override void UnInitializeSelectedVisual(VisualObjectBase visualObject)
        {
            //Un-Subscribe to Property Change
            this.rotationObject.PropertyChanged -= TranslationObject_PropertyChanged;
            this.visualObjectBeingMoved = null;

            //Remove the Rotation Visual Object
            VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(this.rotationObject);
        }

        /// <summary>
        /// Reacts only to the manipulator's Location. Assigning the visual's Location then runs the
        /// base command's write path.
        /// </summary>
        private void TranslationObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Location")
            {
                return;
            }

            var obj = this.visualObjectBeingMoved;
            if (obj is null)
            {
                return;
            }

            // Get the resulting position and convert it to a point relative to the parent.
            var position = this.rotationObject.Location;
            // Applies the negated parent position to the manipulator's scene pose, the counterpart
            // of the parent-times-local product in OnVisualObjectLocationUpdated.
            var relativeLocation = -VisualizerUtils.GetParentPosition(obj) * position;

            // Assign the updated position, this will fire the 'location changed' on the visual
            obj.Location = relativeLocation;
        }

        protected override void OnVisualObjectLocationUpdated()
        {
            var obj = this.visualObjectBeingMoved;
            if (obj is null)
            {
                return;
            }

            // Places the manipulator at the visual's scene pose, which is the parent position
            // multiplied by the visual's parent-relative location.
            this.rotationObject.Location = VisualizerUtils.GetParentPosition(obj) * obj.Location;
        }
    }
}
