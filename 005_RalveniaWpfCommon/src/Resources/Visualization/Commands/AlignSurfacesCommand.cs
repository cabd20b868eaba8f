using System.Linq;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    /// <summary>
    /// Aligns the first of two selected surfaces with the second by rotating about the normal vector of the surfaces
    /// </summary>
    public class AlignSurfacesCommand : VisualizerCommandBase
    {
        /// <summary>
        /// Shift+R runs the alignment when exactly two surfaces on different objects are selected.
        /// </summary>
        public AlignSurfacesCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_align_surfaces.png";
            Description = Translate("CALVOBEX_VisualizerControl_AlignSurfaces");
            ShortName = Translate("CALVOBEX_VisualizerControl_AlignSurfaces_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
            GestureKey = System.Windows.Input.Key.R;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }

        protected override void OnCheckAvailability()
        {
            // Uses the same test as OnExecute, so the command is only offered when execution would
            // go ahead.
            IsAvailable = AreSurfacesSelected();
        }

        protected override void OnExecute()
        {
            // The selection may have changed since the availability check, so it is checked again
            // here.
            if (!GetSelectedSurfacess(out SurfaceSelection primarySurface, out SurfaceSelection secondarySurface))
            {
                return;
            }

            //  Get the VisualLocation we need to set on the primary
            GplTransform primaryLocation = GetSurfaceLocation(primarySurface, false);

            //  Get the secondary surface's VisualLocation
            GplTransform secondaryLocation = GetSurfaceLocation(secondarySurface, true);

            //  Get the full visual of the secondary
            GplTransform secondaryFullTransform = secondarySurface.VisualObject.Location * secondarySurface.VisualObject.DrawingOffset;

            //  Map back to local space so we have a calcualted transform for positioning the visual
            GplTransform toVisualLocation = -secondaryLocation * secondaryFullTransform;

            //  Calculate where the secondary object needs to be
            GplTransform newVisualLocation = primaryLocation * toVisualLocation;

            //  Apply the position
            SetVisualPosition(secondarySurface.VisualObject, newVisualLocation);

            //  Remove the selections
            VisualizerContext.VisualizerProperties.Scene.RemoveSelection(new SelectionBase[] {primarySurface, secondarySurface});
        }

        /// <summary>
        /// A ResourceLinkVisualObject gets its ResourceLink.Position written; any other object gets
        /// its Location set.
        /// </summary>
        private void SetVisualPosition(VisualObjectBase visualObject, GplTransform newPosition)
        {
            if (visualObject is ResourceLinkVisualObject resourceLinkVisualObject)
            {
                resourceLinkVisualObject.ResourceLink.Position = newPosition;
                return;
            }

            visualObject.Location = newPosition;
        }

        private bool AreSurfacesSelected()
        {
            return GetSelectedSurfacess(out SurfaceSelection _, out SurfaceSelection _);
        }

        private bool GetSelectedSurfacess(out SurfaceSelection primarySurface, out SurfaceSelection secondarySurface)
        {
            primarySurface = null;
            secondarySurface = null;
            SurfaceSelection[] surfaceSelections = VisualizerContext.VisualizerProperties.Scene.Selections.OfType<SurfaceSelection>().ToArray();

            // Rejects non-surface selections of any kind. Also rejects two surfaces on the same
            // object, since moving that object would move both surfaces.
            if (surfaceSelections.Length == 2 && VisualizerContext.VisualizerProperties.Scene.Selections.Length == 2
                && surfaceSelections[0].VisualObject != surfaceSelections[1].VisualObject)
            {
                // Selection order decides the roles: the first stays fixed and the second moves.
                primarySurface = surfaceSelections[0];
                secondarySurface = surfaceSelections[1];
            }

            // True only when both were assigned; otherwise both outputs stay null.
            return primarySurface != null && secondarySurface != null;
        }

        /// <summary>
        /// Builds a frame at the surface centroid whose Z axis follows the surface normal, or its
        /// reverse when invertNormal is true.
        /// </summary>
        private GplTransform GetSurfaceLocation(SurfaceSelection surfaceSelection, bool invertNormal)
        {
            //  The position of the surface in local space
            GplTransform surfacePosition = surfaceSelection.CentroidPosition;

            //  The normal of the surface we're aligning with
            GplVector zAxis = surfaceSelection.Surface.Normal;
            if (invertNormal)
            {
                //  We'll reposition the secondary surface to face it's normal
                zAxis *= -1;
            }

            //  The rotation that we'll need to set that will align the surface's normal
            GplTransform surfaceRotation = GplTransform.FromNormalVector(zAxis);

            // The centroid position is combined with the rotation that comes from the normal, in
            // that order.
            GplTransform surfaceLocation = surfacePosition * surfaceRotation;
            return surfaceLocation;
        }
    }
}
