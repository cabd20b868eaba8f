using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    /// <summary>
    /// This control simply writes the VisualObject position as the position of the geometry.
    /// The problem is that the manipulator are only created once, so the original transformation
    /// has to be used for drawing and different one for the manipulator.
    /// </summary>
    internal class PositionBindingHelper : NotifierBase, IDisposable
    {
        /// <summary>
        /// This is the visual that receives the resolved transform; in the derived helper it is the
        /// renderer's root visual.
        /// </summary>
        private readonly ModelVisual3D visual3D;

        /// <summary>
        /// Referenced VisualObject
        /// </summary>
        public VisualObjectBase VisualObject { get; private set; }

        /// <summary>
        /// World placement is the parent chain combined with the object's own location, with the
        /// parents on the left.
        /// </summary>
        public GplTransform ResolvedLocation => ParentPosition * VisualObject.Location;
      
        public GplTransform ParentPosition => GetParentPosition();

        public PositionBindingHelper(VisualObjectBase visualObject, ModelVisual3D visual3D)
        {
            // Assign the referenced VisualObject
            VisualObject = visualObject;
            this.visual3D = visual3D;

            // Connect to the track the changes
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;

            // Init with visual position udpate
            UpdateVisualPosition();
        }


        /// <summary>
        /// After this call, BeginInvoke queues nothing more; callbacks already queued still run.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        private void VisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnVisualObjectPropertyChanged(e.PropertyName);
        }


        protected virtual void OnVisualObjectPropertyChanged(string propertyName)
        {
            // A ParentLocationChanged notice recomputes the position, because ResolvedLocation
            // depends on every ancestor's location.
            if (propertyName == nameof(VisualObject.Location)
                || propertyName == nameof(VisualObject.ParentLocationChanged))
            {
                // Make async to allow binding updates to happen
                BeginInvoke(() => UpdateVisualPosition());
            }
        }


        /// <summary>
        /// Unsubscribing while the visual is written keeps this helper from reacting to the
        /// Location change that its own write raises.
        /// </summary>
        protected virtual void OnBeforeVisualTransformUpdated()
        {
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        protected virtual void OnAfterVisualTransformUpdated()
        {
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;
        }

        /// <summary>
        /// Before and after must stay paired, or the helper stops receiving property changes for
        /// good.
        /// </summary>
        private void UpdateVisualPosition()
        {
            // Disconnect transforms from visuals
            OnBeforeVisualTransformUpdated();

            // Update specific model
            ObUpdateVisualPosition();

            // Connect back
            OnAfterVisualTransformUpdated();
        }


        protected virtual void ObUpdateVisualPosition()
        {
            // Apply resolved transform to visual
            visual3D.Transform = VisualizerUtils.CreateTransformGroup(ResolvedLocation);
        }


        /// <summary>
        /// Gathers the combined transfomatio from parents
        /// </summary>
        /// <returns></returns>
        private GplTransform GetParentPosition()
        {
            // With no parent, the result stays Identity and the world placement equals Location.
            var result = GplTransform.Identity;

            // Track each object to break on circular linking
            var knownObjects = new List<VisualObjectBase> { VisualObject };

            // Go thought the parents to resolve the final transformation
            var tmpParent = VisualObject.Parent;

            while (tmpParent != null)
            {
                // Break when circular reference is found
                if (knownObjects.Contains(tmpParent))
                {
                    // On a cycle, the ancestors already visited are combined and the rest are
                    // ignored, with no exception thrown.
                    break;
                }

                // Each ancestor is put on the left, so with parent P and grandparent G the result
                // is G * P.
                result = tmpParent.Location * result;
                knownObjects.Add(tmpParent);
                tmpParent = tmpParent.Parent;
            }

            return result;
        }

        private bool isDisposed;

        protected void BeginInvoke(Action action)
        {
            if (isDisposed)
            {
                return;
            }
            // Unlike the renderer's BeginInvoke, this one always queues, even on the UI thread, so
            // bindings can settle first.
            Application.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
