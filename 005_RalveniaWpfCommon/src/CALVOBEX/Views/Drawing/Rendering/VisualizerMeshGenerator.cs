using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    /// <summary>
    /// Generates visualization meshes for a scene
    /// </summary>
    internal class VisualizerMeshGenerator
    {
        /// <summary>
        /// Guards both dictionaries below; they are written on the background thread and read from
        /// the dispatcher and callers, so every access takes this lock.
        /// </summary>
        private readonly object lockObject;
        private readonly Dictionary<VisualObjectBase, VisualObjectRendererBase> objectToRendererMap;
        /// <summary>
        /// Holds a key for exactly the objects in objectToRendererMap; an entry starts as
        /// Rect3D.Empty and is filled once the renderer is initialized on the dispatcher.
        /// </summary>
        private readonly Dictionary<VisualObjectBase, Rect3D> objectToBoundingBoxCurrent;

        private readonly VisualScene scene;
        private readonly IWavefrontFileManager wavefrontFileManager;
        private readonly BackgroundExecutor backgroundExecutor;

        /// <summary>
        /// Action to call when new rendering has been created.
        /// </summary>
        /// <remarks>
        /// This action will be called on the dispatcher thread.
        /// </remarks>
        public Action<VisualObjectBase, VisualObjectRendererBase> OnRendererCreated { get; set; }

        /// <summary>
        /// Action to call when a renderer is removed.
        /// </summary>
        /// <remarks>
        /// This action will be called on the dispatcher thread.
        /// </remarks>
        public Action<VisualObjectBase, VisualObjectRendererBase> OnRendererRemoved { get; set; }

        /// <summary>
        /// Action to call the overall scene bounds have changed.
        /// </summary>
        /// <remarks>
        /// This action will be called on the dispatcher thread.
        /// </remarks>
        public Action OnSceneBoundsChanged { get; set; }

        /// <summary>
        /// True if the executor is running.
        /// </summary>
        public bool IsRunning => backgroundExecutor.IsRunning;

        /// <summary>
        /// The current list of objects being displayed.
        /// </summary>
        public VisualObjectBase[] DisplayedObjects { get { lock (lockObject) { return objectToRendererMap.Keys.ToArray(); } } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="scene">The scene to get objects from.</param>
        /// <param name="wavefrontFileManager">The wavefront file manager to user for mesh and obj resoures.</param>
        public VisualizerMeshGenerator(ILogService logService, VisualScene scene, IWavefrontFileManager wavefrontFileManager)
        {
            this.scene = scene;
            this.wavefrontFileManager = wavefrontFileManager;
            this.lockObject = new object();
            this.objectToRendererMap = new Dictionary<VisualObjectBase, VisualObjectRendererBase>();
            this.objectToBoundingBoxCurrent = new Dictionary<VisualObjectBase, Rect3D>();

            this.backgroundExecutor = new BackgroundExecutor(logService);
            // With queueing on, requests run one after another, so an add and a later remove of
            // the same object are applied in the order they were made.
            this.backgroundExecutor.EnableQueue = true;
        }

        /// <summary>
        /// Refreshes the entire scene
        /// </summary>
        public void RefreshScene()
        {
            this.backgroundExecutor.BeginInvoke(() => RefreshSceneInternal());
        }

        /// <summary>
        /// Adds an object to the screen.
        /// </summary>
        /// <param name="visualObject">The object to add.</param>
        /// <remarks>
        /// Once the background thread executes this, the <see cref="OnRendererCreated"/> event will fire.
        /// </remarks>
        public void AddToScene(VisualObjectBase visualObject)
        {
            this.backgroundExecutor.BeginInvoke(() => AddToSceneInternal(visualObject));
        }

        /// <summary>
        /// Removes an object from the screen.
        /// </summary>
        /// <param name="visualObject">The object to remove.</param>
        /// <remarks>
        /// Once the background thread executes this, the <see cref="OnRendererRemoved"/> event will fire.
        /// </remarks>
        public void RemoveFromScene(VisualObjectBase visualObject)
        {
            this.backgroundExecutor.BeginInvoke(() => RemoveFromSceneInternal(visualObject));
        }

        /// <summary>
        /// Removes all the renderers from the scene.
        /// </summary>
        public void RemoveAllFromScene()
        {
            // Snapshot taken on the calling thread, so objects added after this call but before
            // the background step runs are not removed.
            var items = this.DisplayedObjects;
            this.backgroundExecutor.BeginInvoke(() => RemoveFromSceneInternal(items));
        }

        /// <summary>
        /// Returns the renderer for the visual.
        /// </summary>
        /// <param name="visual"></param>
        /// <returns></returns>
        public VisualObjectRendererBase GetRendererForVisual(Visual3D visual)
        {
            VisualObjectRendererBase found = null;
            IEnumerable<VisualObjectRendererBase> renderers;

            // Get whether this visual object renderer is being used
            lock (this.lockObject)
            {
                // Copied under the lock and searched outside it, so the recursive visual-tree walk
                // never holds the lock.
                renderers = this.objectToRendererMap.Values.ToArray();
            }

            foreach (var renderer in renderers)
            {
                if (FindVisual(renderer.Visual, visual))
                {
                    found = renderer;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Returns the renderer for the visualobject
        /// </summary>
        /// <param name="visualObject">The visual object to get the renderer for.</param>
        /// <returns></returns>
        public VisualObjectRendererBase GetRendererForVisualObject(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase found = null;

            lock (this.lockObject)
            {
                if (this.objectToRendererMap.ContainsKey(visualObject))
                {
                    found = this.objectToRendererMap[visualObject];
                }
            }

            return found;
        }

        /// <summary>
        /// Calculates the bounds for the scene.
        /// Note bounds may not be updated in real time as objects are loaded,
        /// so call this after the mesh generator has finished running.
        /// </summary>
        /// <returns></returns>
        public Rect3D CalculateBounds()
        {
            VisualObjectBase[] displayedObjects;
            Rect3D bounds = Rect3D.Empty;

            // Taken before locking because DisplayedObjects takes the same lock itself; the
            // monitor is reentrant, but this keeps the snapshot separate from the bounds reads.
            displayedObjects = this.DisplayedObjects;

            lock (this.lockObject)
            {
                foreach (var displayedObject in displayedObjects)
                {
                    // Objects whose renderer is not yet initialized still hold Rect3D.Empty, which
                    // leaves the union unchanged.
                    if (this.objectToBoundingBoxCurrent.ContainsKey(displayedObject))
                    {
                        var renderBounds = this.objectToBoundingBoxCurrent[displayedObject];
                        bounds = UnionBounds(bounds, renderBounds);
                    }
                }
            }

            return bounds;
        }

        /// <summary>
        /// Calculate objects that are a model group with children.  Take transformations into account.
        /// </summary>
        /// <param name="renderer"></param>
        /// <returns></returns>
        private Rect3D CalculateBounds(VisualObjectRendererBase renderer)
        {
            Rect3D bounds = Rect3D.Empty;

            var visual = renderer.Visual;
            if (visual != null)
            {
                // Calculate the bounds for the top-level visual.
                var topBounds = GetModelBounds(visual.Content);

                // Always union in the top level bounds as this may be 
                // a visual that is a group that can also be transformed.
                bounds = UnionBounds(bounds, topBounds);

                // Iterate over the child visuals looking for those that
                // are transformed and add them individually to the bounds 
                // as they may end up being disjoint from the main object
                foreach (var child in visual.Children)
                {
                    // Only ModelVisual3D children carry Content and a Transform that this method
                    // can read; other child types add nothing.
                    if (child is ModelVisual3D childVisual)
                    {
                        var childModelBounds = GetModelBounds(childVisual.Content);

                        // We need to transform before we unify, so that any non-model
                        // objects such as the Axis2dOverlay are taken into account
                        if (childModelBounds.IsEmpty == false)
                        {
                            // Empty bounds are skipped because transforming their corners would
                            // give infinite coordinates instead of staying empty.
                            childModelBounds = TransformRect3D(childModelBounds, childVisual.Transform);
                        }

                        bounds = UnionBounds(bounds, childModelBounds);
                    }
                }
            }

            // If we have not been able to find any bounds we don't
            // want to transform the bouds, since it'll become (∞,∞,∞)
            if (bounds.IsEmpty == false)
            {
                // The top visual's transform is applied last, after the children were moved into
                // the parent's space by their own transforms.
                bounds = TransformRect3D(bounds, visual.Transform);
            }
            return bounds;
        }

        /// <summary>
        /// Refreshes the scene by finding new objects to add and old objects to remove.
        /// </summary>
        private void RefreshSceneInternal()
        {
            var sceneObjects = this.scene.VisualObjects;
            var displayedObjects = this.DisplayedObjects;
            // Contains is a linear search, so this diff costs about scene count times displayed
            // count.
            var toAdd = sceneObjects.Where(vo => !displayedObjects.Contains(vo)).ToArray();
            var toRemove = displayedObjects.Where(vo => !sceneObjects.Contains(vo)).ToArray();

            foreach (var vo in toAdd)
            {
                // Adds run before removes; an object cannot be in both lists, so the order only
                // decides which callbacks fire first.
                this.CreateRenderer(vo);
            }

            foreach (var vo in toRemove)
            {
                this.RemoveRenderer(vo);
            }
        }

        /// <summary>
        /// Adds the object to the scene.
        /// </summary>
        /// <param name="visualObject"></param>
        private void AddToSceneInternal(VisualObjectBase visualObject)
        {
            this.CreateRenderer(visualObject);
        }

        /// <summary>
        /// Removes multiple objects from the scene.
        /// </summary>
        /// <param name="visualObjects"></param>
        private void RemoveFromSceneInternal(IEnumerable<VisualObjectBase> visualObjects)
        {
            foreach (var vo in visualObjects)
            {
                this.RemoveFromSceneInternal(vo);
            }
        }

        /// <summary>
        /// Removes an object from the scene.
        /// </summary>
        /// <param name="visualObject"></param>
        private void RemoveFromSceneInternal(VisualObjectBase visualObject)
        {
            RemoveRenderer(visualObject);
        }

        /// <summary>
        /// Remove the renderer for the given visual object.
        /// </summary>
        /// <param name="visualObject">The visual object to remove</param>
        private void RemoveRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;

            lock (this.lockObject)
            {
                if (this.objectToRendererMap.ContainsKey(visualObject))
                {
                    renderer = this.objectToRendererMap[visualObject];
                    this.objectToRendererMap.Remove(visualObject);
                    this.objectToBoundingBoxCurrent.Remove(visualObject);
                    // Unhooked inside the lock together with the map removal, so a Location change
                    // arriving afterwards finds no renderer and is ignored.
                    visualObject.PropertyChanged -= VisualObject_PropertyChanged;
                }
            }
            if (renderer != null)
            {
                Action action = () => RemoveRendererUIInternal(visualObject, renderer);
                // OnRendererRemoved must run on the dispatcher, because the renderer's visual
                // belongs to the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Create UI specific stuff for a removed visual object
        /// </summary>
        /// <param name="visualObject">The object being removed.</param>
        /// <param name="renderer">Its associated renderer.</param>
        private void RemoveRendererUIInternal(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null)
            {
                return;
            }

            OnRendererRemoved?.Invoke(visualObject, renderer);
        }

        /// <summary>
        /// Create the renderer based on the specified visual object.
        /// </summary>
        /// <param name="visualObject">The visual object to render</param>
        private void CreateRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;

            lock (this.lockObject)
            {
                if (this.objectToRendererMap.ContainsKey(visualObject))
                {
                    renderer = this.objectToRendererMap[visualObject];
                }
            }
            // A second add for an object already shown does nothing, so duplicate requests never
            // create two renderers.
            if (renderer != null)
            {
                return;
            }

            renderer = this.GetRenderer(visualObject);

            if (renderer != null)
            {
                var filenames = renderer.GetWavefrontFileNames();
                // Loads every referenced model file here on the background thread, so the
                // dispatcher does not block reading files during Initialize.
                foreach (var fileName in filenames)
                {
                    this.wavefrontFileManager.GetModel(fileName);
                }

                lock (this.lockObject)
                {
                    this.objectToRendererMap.Add(visualObject, renderer);
                    // Starts empty; UpdateBounds fills it on the dispatcher after Initialize
                    // builds the visual.
                    this.objectToBoundingBoxCurrent.Add(visualObject, Rect3D.Empty);
                }
                // Subscribed only after the map entry exists, so a Location change always finds a
                // renderer to update.
                visualObject.PropertyChanged += VisualObject_PropertyChanged;
                Action action = () => CreateRendererUIInternal(visualObject, renderer);
                System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Create UI specific stuff for a visual object.
        /// </summary>
        /// <param name="visualObject">The visual object to create UI for.</param>
        /// <param name="renderer">The rendererer associated with the visual object/</param>
        private void CreateRendererUIInternal(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null)
            {
                return;
            }

            // Initialize builds the visual and must run on the dispatcher; bounds can only be
            // measured after it.
            renderer.Initialize();
            this.UpdateBounds(visualObject, renderer);

            OnRendererCreated?.Invoke(visualObject, renderer);
        }

        /// <summary>
        /// Update bounds for the visual object.
        /// </summary>
        /// <param name="visualObject"></param>
        /// <param name="renderer"></param>
        private void UpdateBounds(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer.Visual == null)
                return;

            Rect3D newBounds = this.CalculateBounds(renderer);

            lock (this.lockObject)
            {
                // The object may have been removed between queueing this and running it; in that
                // case no entry is created again.
                if (this.objectToBoundingBoxCurrent.ContainsKey(visualObject))
                {
                    this.objectToBoundingBoxCurrent[visualObject] = newBounds;
                }
            }

            // Fires even when the entry was already removed, so listeners recompute the scene
            // bounds.
            this.OnSceneBoundsChanged?.Invoke();
        }

        /// <summary>
        /// Gets the renderer factory to use for a given visual object.
        /// </summary>
        /// <param name="visualObject">The visual object to render.</param>
        /// <returns></returns>
        private VisualObjectRendererBase GetRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase result = null;

            // Checked in order, so a type deriving from several of these gets the first match;
            // unmatched types return null and are never shown.
            if ((visualObject as BoxVisualObject) is BoxVisualObject boxVisualObject)
            {
                result = new BoxRenderer(boxVisualObject);
            }

            else if ((visualObject as CylinderVisualObject) is CylinderVisualObject cylinderVisualObject)
            {
                result = new CylinderRenderer(cylinderVisualObject);
            }

            else if ((visualObject as SphereVisualObject) is SphereVisualObject sphereVisualObject)
            {
                result = new SphereRenderer(sphereVisualObject);
            }

            else if ((visualObject as ArrowVisualObject) is ArrowVisualObject arrowVisualObject)
            {
                result = new ArrowRenderer(arrowVisualObject);
            }

            else if ((visualObject as VectorVisualObject) is VectorVisualObject vectorVisualObject)
            {
                result = new VectorRenderer(vectorVisualObject);
            }

            else if ((visualObject as AxisVisualObject) is AxisVisualObject axisVisualObject)
            {
                result = new AxisRenderer(axisVisualObject);
            }

            else if ((visualObject as PlaneVisualObject) is PlaneVisualObject planeVisualObject)
            {
                result = new PlaneRenderer(planeVisualObject);
            }

            else if ((visualObject as WavefrontVisualObject) is WavefrontVisualObject wavefrontVisualObject)
            {
                result = new WavefrontRenderer(this.wavefrontFileManager, wavefrontVisualObject);
            }

            else if ((visualObject as RalveniaRobotBase) is RalveniaRobotBase robotVisualObject)
            {
                result = new RalveniaRobotRenderer(this.wavefrontFileManager, robotVisualObject);
            }

            return result;
        }

        /// <summary>
        /// Returns true if the item is exactly equal to this parent, or it is a parent of the child.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool FindVisual(Visual3D parent, Visual3D item)
        {
            if (parent == item)
            {
                return true;
            }

            bool result = false;

            // Only ModelVisual3D children are searched; other visual types end the search at that
            // node.
            var parentVisual = parent as ModelVisual3D;

            if (parentVisual != null)
            {
                foreach (var child in parentVisual.Children)
                {
                    result = FindVisual(child, item);
                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the bounds for the given model.
        /// </summary>
        /// <param name="model">The model to get the bounds for.</param>
        private Rect3D GetModelBounds(Model3D model)
        {
            // If this is a group, we need to get the bounds of the entire group.
            var group = model as Model3DGroup;
            if (group != null)
            {
                Rect3D accumulatedBounds = Rect3D.Empty;

                foreach (var child in group.Children)
                {
                    var childBounds = GetModelBounds(child);
                    accumulatedBounds = UnionBounds(accumulatedBounds, childBounds);
                }

                return accumulatedBounds;
            }

            var geometryModel = model as GeometryModel3D;
            if (geometryModel != null)
            {
                return geometryModel.Bounds;
            }

            return Rect3D.Empty;
        }

        /// <summary>
        /// Union the external new bounds with the current bounds.
        /// </summary>
        /// <param name="currentBounds">The accmulated bounds.</param>
        /// <param name="newBounds">The new bounds to union.</param>
        /// <returns></returns>
        private Rect3D UnionBounds(Rect3D currentBounds, Rect3D newBounds)
        {
            // Rect3D is a struct, so Union changes only this copy, which is then returned.
            currentBounds.Union(newBounds);
            return currentBounds;
        }

        /// <summary>
        /// Updates the boundaries for a given transformation.
        /// </summary>
        /// <param name="rect">The rectangle to update the bounds for</param>
        /// <param name="transform">The transformation to apply to the rectangle</param>
        /// <returns>Teh updated bounds based on the transformation.</returns>
        private Rect3D TransformRect3D(Rect3D rect, Transform3D transform)
        {
            if (transform == null)
            {
                return rect;
            }

            // All eight corners are transformed because a rotation can move any of them to the
            // extreme; for example a unit cube rotated 45° about Z grows to about 1.414 wide in X
            // and Y.
            var points = new Point3D[8];
            points[0] = new Point3D(rect.X, rect.Y, rect.Z);
            points[1] = new Point3D(rect.X + rect.SizeX, rect.Y, rect.Z);
            points[2] = new Point3D(rect.X, rect.Y + rect.SizeY, rect.Z);
            points[3] = new Point3D(rect.X, rect.Y, rect.Z + rect.SizeZ);
            points[4] = new Point3D(rect.X + rect.SizeX, rect.Y + rect.SizeY, rect.Z);
            points[5] = new Point3D(rect.X + rect.SizeX, rect.Y, rect.Z + rect.SizeZ);
            points[6] = new Point3D(rect.X, rect.Y + rect.SizeY, rect.Z + rect.SizeZ);
            points[7] = new Point3D(rect.X + rect.SizeX, rect.Y + rect.SizeY, rect.Z + rect.SizeZ);

            for (int i = 0; i < points.Length; ++i)
            {
                points[i] = transform.Transform(points[i]);
            }

            return CreateFromPoints(points);
        }

        /// <summary>
        /// Creates a new rectangle based on all the points.
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private static Rect3D CreateFromPoints(Point3D[] points)
        {
            // Assumes the input has at least one point; Min over an empty array would throw, but
            // TransformRect3D always passes eight.
            var minx = points.Min(p => p.X);
            var miny = points.Min(p => p.Y);
            var minz = points.Min(p => p.Z);
            var maxx = points.Max(p => p.X);
            var maxy = points.Max(p => p.Y);
            var maxz = points.Max(p => p.Z);

            return new Rect3D(minx, miny, minz, maxx - minx, maxy - miny, maxz - minz);
        }

        private void VisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Location changes move an object's bounds; other property changes are ignored
            // here.
            if (e.PropertyName == nameof(VisualObjectBase.Location))
            {
                if (!(sender is VisualObjectBase visualObject))
                {
                    return;
                }

                var renderer = this.GetRendererForVisualObject(visualObject);
                if (renderer == null)
                {
                    return;
                }

                Action action = () => UpdateBounds(visualObject, renderer);

                // Runs right away when already on the dispatcher, so bounds are up to date when
                // the change returns; otherwise the update is queued there.
                if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
                {
                    action();
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(action);
                }
            }
        }
    }
}
