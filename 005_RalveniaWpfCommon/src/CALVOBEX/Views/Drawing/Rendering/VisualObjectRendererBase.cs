using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    /// <summary>
    /// Top class for rendering any drawing item. Need to be inherited to allow specific
    /// drawing. This class also incorporates selection handling.
    /// </summary>
    internal abstract class VisualObjectRendererBase : NotifierBase, IDisposable
    {
        /// <summary>
        /// Keyed by each geometry model, the value holds its original front and back materials so
        /// selection highlighting can be undone.
        /// </summary>
        private readonly Dictionary<GeometryModel3D, Tuple<Material, Material>> geometryModelDefaultMaterials;
        private bool isDisposed;

        /// <summary>
        /// Default size adjustment color to indicate which graphics can be changed by increasing/decreasing Width
        /// / Depth / Height parameters
        /// </summary>
        public static Color DefaultSizeAdjustmentColor { get; } = Colors.Orange;

        protected PositionBindingHelper PositionHelper { get; private set; }

        public VisualObjectBase VisualObject { get; private set; }

        /// <summary>
        /// Root visual of this renderer
        /// </summary>
        public ModelVisual3D Visual { get; protected set; }

        /// <summary>
        /// Indicates if this object can be selected
        /// </summary>
        public bool IsSelectable { get; protected set; }


        public VisualObjectRendererBase(VisualObjectBase visualObject)
        {
            // By default assumed that the visual is selectable
            IsSelectable = true;

            // Reference VisualObject is used throughout the drawing
            VisualObject = visualObject;
            // The dictionary starts empty; a model that is never indexed is never highlighted.
            geometryModelDefaultMaterials = new Dictionary<GeometryModel3D, Tuple<Material, Material>>();
            
            // Listener to property changes
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;
        }

        /// <summary>
        /// Get the file names for the wavefront files needed (override to implement)
        /// </summary>
        /// <returns></returns>
        public virtual string[] GetWavefrontFileNames()
        {
            return new string[] { };
        }


        public virtual void Initialize()
        {
            // Run init code
            OnInitialize();

            // Apply base level logic for handling translations etc.
            var visual = Visual;
            var selfVisual = VisualObject;

            if (visual != null && selfVisual != null)
            {
                // The position helper, with its handles, is made only when OnInitialize has set a
                // root visual.
                PositionHelper = new VisualObjectPositionBindingHelper(selfVisual, this);
            }
        }

        protected virtual void OnVisualObjectPropertyChanged(string propertyName)
        {
            // Update selection graphics
            if (propertyName == nameof(VisualObject.IsSelected))
            {
                UpdateSelectionVisuals();
            }
        }


        /// <summary>
        /// Initialize the renderer
        /// </summary>
        protected abstract void OnInitialize();


        protected virtual void Dispose(bool disposing)
        {
            // The helper's own subscription must be released too, or the object still holds it
            // through PropertyChanged.
            PositionHelper?.Dispose();

            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }


        public void Dispose()
        {
            isDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }



        /// <summary>
        /// Create a record of default GeometryModel3D materials for selection change tracking
        /// </summary>
        /// <param name="visual"></param>
        protected void IndexGeometryModelForSelection(ModelVisual3D visual)
        {
            // Get all geometry models
            var allGeometryModels = visual.GetAllGeometryModels();

            // Store the default materials for quick reference later
            foreach (var item in allGeometryModels)
            {
                var geometryModelDefaultMaterial =
                    new Tuple<Material, Material>(item.Material, item.BackMaterial);
                // Dictionary.Add throws if the same model is indexed twice, so each model may be
                // indexed only once.
                geometryModelDefaultMaterials.Add(item, geometryModelDefaultMaterial);
            }
        }


        protected void BeginInvoke(Action action)
        {
            if (isDisposed)
            {
                return;
            }

            // On the UI thread the action runs at once; any other thread queues it to the
            // dispatcher.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                action();
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Updates the visual
        /// </summary>
        private void UpdateSelectionVisuals()
        {
            var isSelected = VisualObject.IsSelected;

            foreach (var item in geometryModelDefaultMaterials.Keys)
            {
                if (isSelected)
                {
                    // Highlighting replaces both faces; the originals are kept only in the
                    // dictionary.
                    item.Material = Materials.Yellow;
                    item.BackMaterial = Materials.Yellow;
                }
                else
                {
                    item.Material = geometryModelDefaultMaterials[item].Item1;
                    item.BackMaterial = geometryModelDefaultMaterials[item].Item2;
                }
            }
        }


        private void VisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnVisualObjectPropertyChanged(e.PropertyName);
        }
    }
}
