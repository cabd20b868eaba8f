/*
 * Keeps one renderer per visual object of a VisualScene and tracks each object's world bounding
 * box. Public add, remove and refresh calls only hand their work to a background executor. That
 * work picks a renderer by the object's type, loads the Wavefront files it names and records it in
 * the two maps under lockObject. It then dispatches renderer initialization, the first bounds
 * update and the OnRendererCreated or OnRendererRemoved callbacks to the application dispatcher.
 * Location changes recompute an object's cached box on the UI thread, and CalculateBounds unions
 * all cached boxes.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.View
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using Ralvenia.Common.Core.Drawing;
    using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Common.Communication.Drawing.References;
    using Ralvenia.Common.Communication.Drawing.Robots;
    using Ralvenia.Wpf.Common.Resources.Helpers;
    using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;

    #endregion

    /// <summary>
    /// Manages visualizer 3D objects.
    /// </summary>
    internal class VisualizerMeshGenerator
    {
        #region Private Fields

        /// <summary>
        /// Guards both dictionaries. It is held only around dictionary access, never while
        /// renderers are built or callbacks run.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// A key here means the object is displayed; at most one renderer exists per object because
        /// CreateRenderer returns early on an existing key.
        /// </summary>
        private readonly Dictionary<VisualObjectBase, VisualObjectRendererBase> objectToRendererMap = new Dictionary<VisualObjectBase, VisualObjectRendererBase>();
        /// <summary>
        /// World-space box per displayed object. Its entries are added and removed together with
        /// objectToRendererMap, and each starts as Rect3D.Empty until UpdateBounds runs.
        /// </summary>
        private readonly Dictionary<VisualObjectBase, Rect3D> objectToBoundingBoxCurrent = new Dictionary<VisualObjectBase, Rect3D>();

        private readonly VisualScene scene;
        private readonly IWavefrontFileManager wavefrontFileManager;
        private readonly BackgroundExecutor backgroundExecutor;

        #endregion #region Private Fields Region

        #region Public Delegates

        /// <summary>
        /// Invoked on the dispatcher after the renderer's Initialize and first bounds update.
        /// </summary>
        public Action<VisualObjectBase, VisualObjectRendererBase> OnRendererCreated { get; set; }

        /// <summary>
        /// Invoked on the dispatcher after the object has left both maps and been unsubscribed.
        /// </summary>
        public Action<VisualObjectBase, VisualObjectRendererBase> OnRendererRemoved { get; set; }

        /// <summary>
        /// Raised after every per-object bounds update, which always runs on the dispatcher thread.
        /// </summary>
        public Action OnSceneBoundsChanged { get; set; }

        #endregion #region Public Delegates Region

        #region Public Properties

        public bool IsRunning
        {
            get { return backgroundExecutor.IsRunning; }
        }

        public VisualObjectBase[] DisplayedObjects 
        { 
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while the
                // background work changes the map.
                lock (lockObject) return objectToRendererMap.Keys.ToArray();
            }
        }

        #endregion #region Public Properties Region

        #region Public Constructors

        public VisualizerMeshGenerator(ILogService logService, VisualScene scene, IWavefrontFileManager wavefrontFileManager)
        {
            this.scene = scene;
            this.wavefrontFileManager = wavefrontFileManager;

            // Each public mutator passes its work to this executor through BeginInvoke instead of
            // running it on the caller's thread.
            backgroundExecutor = new BackgroundExecutor(logService);
            backgroundExecutor.EnableQueue = true;
        }

        #endregion #region Public Constructors Region

        #region Public Methods

        /// <summary>
        /// Refreshes the scene.
        /// </summary>
        public void RefreshScene()
        {
            backgroundExecutor.BeginInvoke(() =>
            {
                RefreshSceneInternal();
            });
        }

        public void AddToScene(VisualObjectBase visualObject)
        {
            backgroundExecutor.BeginInvoke(() =>
            {
                AddToSceneInternal(visualObject);
            });
        }

        public void RemoveFromScene(VisualObjectBase visualObject)
        {
            backgroundExecutor.BeginInvoke(() =>
            {
                RemoveFromSceneInternal(visualObject);
            });
        }

        public void RemoveAllFromScene()
        {
            // The set to remove is fixed at call time. Objects whose creation is still pending in
            // the executor are not in this snapshot.
            var items = DisplayedObjects;
            backgroundExecutor.BeginInvoke(() =>
            {
                RemoveFromSceneInternal(items);
            });
        }

        /// <summary>
        /// Gets a renderer for the provided visual.
        /// </summary>
        public VisualObjectRendererBase GetRendererForVisual(Visual3D visual)
        {
            // Renderers are copied under the lock and their visual trees are searched outside it.
            // The result is the first renderer whose Visual is, or contains, the given visual, or
            // null when none does.
            VisualObjectRendererBase renderer = null;
            IEnumerable<VisualObjectRendererBase> renderers = null;
            lock (lockObject)
            {
                renderers = objectToRendererMap.Values.ToArray();
            }
            foreach (var r in renderers)
            {
                if (FindVisual(r.Visual, visual))
                {
                    renderer = r;
                    break;
                }
            }
            return renderer;
        }

        public VisualObjectRendererBase GetRendererForVisualObject(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;

            lock (lockObject)
            {
                if (objectToRendererMap.ContainsKey(visualObject))
                {
                    renderer = objectToRendererMap[visualObject];
                }
            }

            return renderer;
        }

        /// <summary>
        /// Gets the total bounds of the displayed objects.
        /// </summary>
        public Rect3D CalculateBounds()
        {
            // Sums the cached boxes. Objects removed between the snapshot and the lock are
            // skipped, and the result is Empty when nothing is displayed or no box has been
            // computed yet.
            var displayedObjects = DisplayedObjects;

            var bounds = Rect3D.Empty;
            lock (lockObject)
            {
                foreach (var item in displayedObjects)
                {
                    if (objectToBoundingBoxCurrent.ContainsKey(item))
                    {
                        var b = objectToBoundingBoxCurrent[item];
                        bounds = UnionBounds(bounds, b);
                    }
                }
            }

            return bounds;
        }

        /// <summary>
        /// Unions the root content bounds with each direct ModelVisual3D child's content bounds,
        /// each in the child's transform, then applies the root transform. A null Visual yields
        /// Empty.
        /// </summary>
        private Rect3D CalculateBounds(VisualObjectRendererBase renderer)
        {
            var bounds = Rect3D.Empty;
            var sceneObject = renderer.Visual;
            if (sceneObject != null)
            {
                var b = GetModelBounds(sceneObject.Content);
                bounds = UnionBounds(bounds, b);
                foreach (var visual in sceneObject.Children)
                {
                    var childItem = visual as ModelVisual3D;
                    if (childItem != null)
                    {
                        b = GetModelBounds(childItem.Content);
                        // An empty rect has no real corners, so it is left untransformed and the
                        // union simply ignores it.
                        if (!b.IsEmpty)
                        {
                            b = TransformRect3D(b, childItem.Transform);
                        }
                        bounds = UnionBounds(bounds, b);
                    }
                }
            }

            // This check also keeps sceneObject from being read when it was null, since bounds
            // then stays Empty.
            if (!bounds.IsEmpty)
            {
                bounds = TransformRect3D(bounds, sceneObject.Transform);
            }

            return bounds;
        }

        #endregion #region Public Methods Region

        #region Methods

        /// <summary>
        /// Refreshes the scene.
        /// </summary>
        private void RefreshSceneInternal()
        {
            var sceneObjects = scene.VisualObjects;
            var displayedObjects = DisplayedObjects;
            // Both the additions and the removals are computed against one snapshot of the
            // displayed objects.
            var removedSceneObjects = displayedObjects.Where(vo => !sceneObjects.Contains(vo)).ToArray();

            // add new items
            foreach (var newItem in sceneObjects.Where(vo => !displayedObjects.Contains(vo)).ToArray())
            {
                CreateRenderer(newItem);
            }

            // remove missing items
            foreach (var obsoleteObject in removedSceneObjects)
            {
                RemoveRenderer(obsoleteObject);
            }
        }

        private void AddToSceneInternal(VisualObjectBase visualObject)
        {
            CreateRenderer(visualObject);
        }

        private void RemoveFromSceneInternal(IEnumerable<VisualObjectBase> visualObjects)
        {
            foreach (var item in visualObjects)
            {
                RemoveFromSceneInternal(item);
            }
        }
        
        private void RemoveFromSceneInternal(VisualObjectBase visualObject)
        {
            RemoveRenderer(visualObject);
        }

        /// <summary>
        /// The object leaves both maps and loses its handler in one locked step. An object not in
        /// the map causes nothing to happen, so repeated removals are harmless.
        /// </summary>
        private void RemoveRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;
            lock (lockObject)
            {
                if (objectToRendererMap.ContainsKey(visualObject))
                {
                    renderer = objectToRendererMap[visualObject];
                    objectToRendererMap.Remove(visualObject);
                    objectToBoundingBoxCurrent.Remove(visualObject);
                    visualObject.PropertyChanged -= VisualObject_PropertyChanged;
                }
            }

            if (renderer != null)
            {
                Action action = () => RemoveRendererUIInternal(visualObject, renderer);
                // The removal callback is queued to the application dispatcher rather than run on
                // the background thread.
                Application.Current.Dispatcher.SafeBeginInvoke(action);
            }
        }

        private void RemoveRendererUIInternal(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null) return;
            OnRendererRemoved?.Invoke(visualObject, renderer);
        }

        /// <summary>
        /// Creates a new renderer for the visual object.
        /// </summary>
        private void CreateRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;
            lock (lockObject)
            {
                if (objectToRendererMap.ContainsKey(visualObject))
                {
                    renderer = objectToRendererMap[visualObject];
                }
            }

            // An object already displayed is left as it is, so repeated adds or refreshes create
            // no second renderer.
            if (renderer != null) return;
            // Types with no case in GetRenderer return null and are never added.
            renderer = GetRenderer(visualObject);

            if (renderer != null)
            {
                // Model, surfaces and edges for each file named by the renderer are requested here
                // on the background thread. The results are not kept.
                var files = renderer.GetWavefrontFileNames();
                foreach (var wavefrontFile in files)
                {
                    wavefrontFileManager.GetModel(wavefrontFile);

                    Renderers.Features.Surface[] surfaces;
                    wavefrontFileManager.GetSurfaces(wavefrontFile, out surfaces);

                    Renderers.Features.EdgeBase[] edges;
                    wavefrontFileManager.GetEdges(wavefrontFile, out edges);
                }

                lock (lockObject)
                {
                    objectToRendererMap.Add(visualObject, renderer);
                    // The box starts Empty, so CalculateBounds adds nothing for this object until
                    // the UI-side update fills it in.
                    objectToBoundingBoxCurrent.Add(visualObject, Rect3D.Empty);
                }
                // The handler is subscribed after the map entry exists, so
                // GetRendererForVisualObject can already find the renderer when Location changes.
                visualObject.PropertyChanged += VisualObject_PropertyChanged;

                Action action = () => CreateRendererUIInternal(visualObject, renderer);
                Application.Current.Dispatcher.SafeBeginInvoke(action);
            }
        }

        private void CreateRendererUIInternal(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null) return;
            // Initialize runs before UpdateBounds, which returns early while renderer.Visual is
            // still null.
            renderer.Initialize();
            UpdateBounds(visualObject, renderer);
            OnRendererCreated?.Invoke(visualObject, renderer);
        }
        
        private void UpdateBounds(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer.Visual == null) return;

            var bounds = CalculateBounds(renderer);
            lock (lockObject)
            {
                // The object may have been removed after this update was dispatched. Its entry is
                // then not recreated, though OnSceneBoundsChanged is still raised.
                if (objectToBoundingBoxCurrent.ContainsKey(visualObject))
                {
                    objectToBoundingBoxCurrent[visualObject] = bounds;
                }   
            }
            OnSceneBoundsChanged?.Invoke();
        }

        private VisualObjectRendererBase GetRenderer(VisualObjectBase visualObject)
        {
            VisualObjectRendererBase renderer = null;
            // The first matching case wins, so a type that derives from another listed type must
            // come before it. Only Wavefront and robot renderers receive the file manager.
            switch (visualObject)
            {
                case BoxVisualObject obj:
                    renderer = new BoxRenderer(obj);
                    break;
                case CylinderVisualObject obj:
                    renderer = new CylinderRenderer(obj);
                    break;
                case SphereVisualObject obj:
                    renderer = new SphereRenderer(obj);
                    break;

                case ArrowVisualObject obj:
                    renderer = new ArrowRenderer(obj);
                    break;
                case VectorVisualObject obj:
                    renderer = new VectorRenderer(obj);
                    break;
                case AxisVisualObject obj:
                    renderer = new AxisRenderer(obj);
                    break;

                case RotationVisualObject obj:
                    renderer = new RotationRenderer(obj);
                    break;
                case TranslationVisualObject obj:
                    renderer = new TranslationRenderer(obj);
                    break;

                case PlaneVisualObject obj:
                    renderer = new PlaneRenderer(obj);
                    break;

                case RobotLocationVisualObject obj:
                    renderer = new RobotLocationRenderer(obj);
                    break;

                case RobotTrajectoryVisualObject obj:
                    renderer = new RobotTrajectoryRenderer(obj);
                    break;
                
                case WavefrontVisualObject obj:
                    renderer = new WavefrontRenderer(wavefrontFileManager, obj);
                    break;

                case RalveniaRobotBase obj:
                    renderer = new RalveniaRobotRenderer(wavefrontFileManager, obj);
                    break;
            }

            return renderer;
        }

        /// <summary>
        /// Depth-first search by reference; it descends only through ModelVisual3D children.
        /// </summary>
        private bool FindVisual(Visual3D parent, Visual3D item)
        {
            if (parent == item) return true;
            var found = false;
            if (parent is ModelVisual3D model)
            {
                foreach (var visual in model.Children)
                {
                    found = FindVisual(visual, item);
                    if (found) break;
                }
            }
            return found;
        }
        
        /// <summary>
        /// Recurses through groups and returns GeometryModel3D.Bounds for each leaf. Any other
        /// model kind contributes Empty.
        /// </summary>
        private Rect3D GetModelBounds(Model3D model)
        {
            if (model is Model3DGroup group)
            {
                var bounds = Rect3D.Empty;
                foreach (var item in group.Children)
                {
                    var b = GetModelBounds(item);
                    bounds = UnionBounds(bounds, b);
                }
                return bounds;
            }
            else if (model is GeometryModel3D gModel)
            {
                return gModel.Bounds;
            }
            else
            {
                return Rect3D.Empty;
            }
        }

        private Rect3D UnionBounds(Rect3D currentBounds, Rect3D newBounds)
        {
            // Rect3D is a struct, so Union changes only this copy, which is returned. A union with
            // Empty yields the other box.
            currentBounds.Union(newBounds);
            return currentBounds;
        }

        private Rect3D TransformRect3D(Rect3D rect, Transform3D transform)
        {
            // A null transform leaves the box as it is.
            if (transform == null) return rect;

            var points = new[]
            {
                new Point3D(rect.X, rect.Y, rect.Z),
                new Point3D(rect.X + rect.SizeX, rect.Y, rect.Z),
                new Point3D(rect.X, rect.Y + rect.SizeY, rect.Z),
                new Point3D(rect.X, rect.Y, rect.Z + rect.SizeZ),
                new Point3D(rect.X + rect.SizeX, rect.Y + rect.SizeY, rect.Z),
                new Point3D(rect.X + rect.SizeX, rect.Y, rect.Z + rect.SizeZ),
                new Point3D(rect.X, rect.Y + rect.SizeY, rect.Z + rect.SizeZ),
                new Point3D(rect.X + rect.SizeX, rect.Y + rect.SizeY, rect.Z + rect.SizeZ)
            };

            for (int i = 0; i < points.Length; i++)
            {
                points[i] = transform.Transform(points[i]);
            }

            // All eight corners are transformed and the axis-aligned box around them is taken. For
            // example, a unit cube at the origin rotated 45° about Z gives X from -0.707 to 0.707,
            // Y from 0 to 1.414 and Z from 0 to 1.
            var bounds = CreateFromPoints(points);
            
            return bounds;
        }

        /// <summary>
        /// Needs a non-empty array, since Min and Max throw on none. It always receives eight
        /// points from TransformRect3D.
        /// </summary>
        private static Rect3D CreateFromPoints(Point3D[] points)
        {
            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);
            var minZ = points.Min(p => p.Z);
            var maxX = points.Max(p => p.X);
            var maxY = points.Max(p => p.Y);
            var maxZ = points.Max(p => p.Z);

            return new Rect3D(minX, minY, minZ, maxX - minX, maxY - minY, maxZ - minZ);
        }

        #endregion #region Methods Region
        
        #region Event Handlers

        private void VisualObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Location changes trigger a bounds update.
            if (e.PropertyName == nameof(VisualObjectBase.Location))
            {
                var visualObject = sender as VisualObjectBase;
                if (visualObject == null) return;
                var renderer = GetRendererForVisualObject(visualObject);
                // Null when the object was removed after its event fired.
                if (renderer == null) return;
                Action action = () => UpdateBounds(visualObject, renderer);
                // On the UI thread the update runs at once; from any other thread it is queued to
                // the dispatcher, so UpdateBounds always runs on the dispatcher thread.
                if (Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                {
                    action.Invoke();
                }
                else
                {
                    Application.Current.Dispatcher.SafeBeginInvoke(action);
                }
            }
        }

        #endregion #region Event Handlers Region
    }
}
