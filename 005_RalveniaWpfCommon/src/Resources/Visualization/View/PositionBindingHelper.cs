using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View
{
    /// <summary>
    /// Class PositionBindingHelper.
    /// Keeps the transform of a 3D visual in sync with the location of a visual object.
    /// </summary>
    internal class PositionBindingHelper : NotifierBase, IDisposable
    {
        #region Fields

        private readonly ModelVisual3D visual3D;

        private bool isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the visual object.
        /// </summary>
        /// <value>The visual object.</value>
        public VisualObjectBase VisualObject { get; private set; }

        /// <summary>
        /// Gets the resolved location.
        /// </summary>
        /// <value>The resolved location.</value>
        public GplTransform ResolvedLocation => ParentPosition * VisualObject.Location;

        /// <summary>
        /// Gets the parent position.
        /// </summary>
        /// <value>The parent position.</value>
        public GplTransform ParentPosition => VisualizerUtils.GetParentPosition(VisualObject);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PositionBindingHelper" /> class.
        /// </summary>
        /// <param name="visualObject">The visual object.</param>
        /// <param name="visual3D">The transform group.</param>
        public PositionBindingHelper(VisualObjectBase visualObject, ModelVisual3D visual3D)
        {
            VisualObject = visualObject;
            this.visual3D = visual3D;

            VisualObject.PropertyChanged += VisualObject_PropertyChanged;

            // The 3D transform is set once at construction so the visual is correctly placed
            // before any change event arrives.
            UpdateVisualPosition();
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public void Dispose()
        {
            isDisposed = true;
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        #endregion

        #region Change event callbacks

        /// <summary>
        /// Handles the PropertyChanged event of the VisualObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void VisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnVisualObjectPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Called when [visual object property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnVisualObjectPropertyChanged(string propertyName)
        {
            // "ParentLocationChanged" is a custom notification name, so an ancestor's move also
            // repositions this visual.
            if ((propertyName == nameof(VisualObject.Location)) || propertyName == "ParentLocationChanged")
            {
                // The update is queued on the application dispatcher instead of being run inline.
                // BeginInvoke drops it if the helper is disposed before it is queued.
                BeginInvoke(() => UpdateVisualPosition());
            }
        }

        /// <summary>
        /// Called when [before visual transform updated].
        /// </summary>
        protected virtual void OnBeforeVisualTransformUpdated()
        {
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        /// <summary>
        /// Called when [after visual transform updated].
        /// </summary>
        protected virtual void OnAfterVisualTransformUpdated()
        {
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;
        }

        /// <summary>
        /// Updates the visual position.
        /// </summary>
        private void UpdateVisualPosition()
        {
            // The handler is unsubscribed while the transform is written, so a Location
            // notification raised during the update does not queue another update. The Before and
            // After hooks must stay paired.
            OnBeforeVisualTransformUpdated();

            ObUpdateVisualPosition();
            
            OnAfterVisualTransformUpdated();
        }

        protected virtual void ObUpdateVisualPosition()
        {
            visual3D.Transform = VisualizerUtils.CreateTransformGroup(ResolvedLocation);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Begins the invoke.
        /// </summary>
        /// <param name="action">The action.</param>
        protected void BeginInvoke(Action action)
        {
            // Once disposed, nothing new is queued. An action already queued can still run.
            if (isDisposed)
            {
                return;
            }

            Application.Current.Dispatcher.SafeBeginInvoke(action);
        }

        #endregion
    }
}
