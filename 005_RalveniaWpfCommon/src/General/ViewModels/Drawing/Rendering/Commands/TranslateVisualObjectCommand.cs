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
    /// <summary>
    /// Translation handle command; same flow as the rotation command, with a translation handle.
    /// </summary>
    public class TranslateVisualObjectCommand : MoveVisualObjectBaseCommand
    {
        private readonly IWavefrontFileManager wavefrontFileManager;
        private readonly TranslationVisualObject translationObject;

        private VisualObjectBase visualObjectBeingMoved;

        public TranslateVisualObjectCommand(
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
            ImageName = "iconshock/visualizer_translate_object.png";
            Description = Translate("CALVOBEX_VisualizerControl_TranslateObject");
            ShortName = Translate("CALVOBEX_VisualizerControl_TranslateObject_ShortName");
            // One handle instance is reused for each selection; XY translation is set again for
            // each selection.
            translationObject = new TranslationVisualObject(0)
            {
                //Enable the X,Y and Z axes
                CanTranslateX = true,
                CanTranslateY = true,
                CanTranslateZ = true,
                CanTranslateXY = true
            };
        }
        protected override void InitializeSelectedVisual(VisualObjectBase visualObject)
        {
            this.visualObjectBeingMoved = visualObject;
            
            // Planar XY dragging is offered only for Wavefront visuals.
            this.translationObject.CanTranslateXY = visualObject is WavefrontVisualObject;

            //Add the Translation Visual to the Scene
            VisualizerUtils.InitializeTranslationObject(this.wavefrontFileManager, translationObject, visualObject);

            VisualizerContext.VisualizerProperties.Scene.AddVisualObject(translationObject);

            //Subscribe to Property Changed to handle user moving object
            translationObject.PropertyChanged += TranslationObject_PropertyChanged;
        }

        /// <summary>
        /// The handler is removed before the handle leaves the scene so a final handle change does
        /// not move a visual that is no longer tracked.
        /// </summary>
        protected override void UnInitializeSelectedVisual(VisualObjectBase visualObject)
        {
            //Un-Subscribe to Property Change
            translationObject.PropertyChanged -= TranslationObject_PropertyChanged;
            this.visualObjectBeingMoved = null;

            //Remove the Translation Visual Object
            VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(translationObject);
        }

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
            var position = translationObject.Location;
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

            // Remove the handler, this is to stop the 'update' from the 'Location.Changed' event
            // Note: because of the (bizarre) TranslationVisualObject doesn't fire a change event if 
            // the same (new) position arrives.
            this.translationObject.PropertyChanged -= TranslationObject_PropertyChanged;
            // Puts the handle in scene coordinates by applying the parent pose, so it follows the
            // visual after a parent move or a revert.
            this.translationObject.Location = VisualizerUtils.GetParentPosition(obj) * obj.Location;
            this.translationObject.PropertyChanged += TranslationObject_PropertyChanged;
        }
    }
}
