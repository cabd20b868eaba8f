/*
 * Draws a VisualObjectBase as a WPF 3D visual and keeps its selection and hover highlights in step
 * with the object's selections. A subclass builds Visual in OnInitialize, and Initialize then
 * binds its position. When the whole object is selected, the indexed geometry models are
 * recoloured, and their saved materials are put back when that selection ends. Selected surfaces,
 * edges and points are instead drawn as extra child visuals, tracked in per-kind maps and compared
 * against the current selections on each change. A change to VisualObject.Selections drives the
 * refresh; disposal unsubscribes and makes BeginInvoke ignore further work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View
{
    internal abstract class VisualObjectRendererBase : NotifierBase, IDisposable
    {
        public static Color DefaultSizeAdjustmentColor => Colors.Orange;
        /// <summary>
        /// Each geometry model of the rendered visual, mapped to the front and back materials it
        /// had when indexed; whole-object selection recolours exactly these keys and restores them
        /// from the tuple.
        /// </summary>
        private readonly Dictionary<GeometryModel3D, Tuple<Material, Material>> geometryModelDefaultMaterials;
        /// <summary>
        /// Overlay visuals currently added to Visual for selected surfaces, keyed by surface; edges
        /// and points use the two maps below in the same way.
        /// </summary>
        private readonly Dictionary<Surface, ModelVisual3D> displayedSurfaceMap;
        private readonly Dictionary<EdgeBase, ModelVisual3D> displayedEdgeMap;
        private readonly Dictionary<GplVector, ModelVisual3D> displayedPointMap;
        
        /// <summary>
        /// Yellow (255,255,0), applied to both faces of every indexed model while the whole object
        /// is selected.
        /// </summary>
        private readonly Material objectSelectionColor;
        
        private readonly Material surfaceSelectionColor;
        private readonly Material edgeSelectionColor;
        private readonly Material pointSelectionColor;
        
        private readonly Material surfaceHoverColor;
        private readonly Material edgeHoverColor;
        private readonly Material pointHoverColor;

        /// <summary>
        /// At most one of these three hover pairs is set at a time, because each Hover overload
        /// calls ClearHover before drawing.
        /// </summary>
        private Tuple<Surface, ModelVisual3D> surfaceHover;
        private Tuple<EdgeBase, ModelVisual3D> edgeHover;
        private Tuple<GplVector, ModelVisual3D> pointHover;

        private bool isDisposed;

        protected PositionBindingHelper PositionHelper { get; private set; }
        public VisualObjectBase VisualObject { get; private set; }
        public ModelVisual3D Visual { get; protected set; }
        public EdgeBase[] Edges { get; protected set; }
        public Surface[] Surfaces { get; protected set; }

        public bool IsSelectable { get; protected set; } = true;

        /// <summary>
        /// Only creates the empty maps, the empty Surfaces and Edges arrays and the highlight
        /// materials; Visual stays null until a subclass sets it, so hover and selection calls need
        /// Initialize to have run first.
        /// </summary>
        public VisualObjectRendererBase(VisualObjectBase visualObject)
        {
            this.VisualObject = visualObject;
            geometryModelDefaultMaterials = new Dictionary<GeometryModel3D, Tuple<Material, Material>>();
            displayedSurfaceMap = new Dictionary<Surface, ModelVisual3D>();
            displayedEdgeMap = new Dictionary<EdgeBase, ModelVisual3D>();
            displayedPointMap = new Dictionary<GplVector, ModelVisual3D>();

            Surfaces = new Surface[0];
            Edges = new EdgeBase[0];

            // Subscribing here means selection changes are seen from construction on; Dispose and
            // OnBeforeVisualTransformUpdated remove this handler.
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;

            objectSelectionColor = MaterialHelper.CreateMaterial(Color.FromRgb(255, 255, 0));

            surfaceSelectionColor = MaterialHelper.CreateMaterial(Color.FromRgb(0, 255, 0));
            surfaceHoverColor = MaterialHelper.CreateMaterial(Color.FromRgb(165, 255, 0));
            
            edgeSelectionColor = MaterialHelper.CreateMaterial(Color.FromRgb(255, 165, 0));
            edgeHoverColor = MaterialHelper.CreateMaterial(Color.FromRgb(255, 165, 165));
            
            pointSelectionColor = MaterialHelper.CreateMaterial(Color.FromRgb(155, 165, 0));
            pointHoverColor = MaterialHelper.CreateMaterial(Color.FromRgb(155, 165, 165));
        }

        public virtual string[] GetWavefrontFileNames() => new string[0];

        /// <summary>
        /// OnInitialize runs first because the position binding needs the Visual that it creates;
        /// if Visual is still null afterwards, no PositionHelper is made, which is why Dispose uses
        /// a null-conditional call on it.
        /// </summary>
        public virtual void Initialize()
        {
            OnInitialize();
            if (Visual is not null && VisualObject is not null)
            {
                PositionHelper = new PositionBindingHelper(VisualObject, Visual);
            }
        }
        
        protected virtual void OnVisualObjectPropertyChanged(string propertyName)
        {
            // Only a Selections change triggers a refresh; subclasses that override this should
            // call the base to keep that behaviour.
            if (propertyName == nameof(VisualObject.Selections))
            {
                UpdateSelectionVisuals();
            }
        }
        
        protected virtual void Dispose(bool disposing)
        {
            PositionHelper?.Dispose();
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        protected abstract void OnInitialize();
        
        /// <summary>
        /// isDisposed is set before the cleanup so that any BeginInvoke call made from then on
        /// returns without running its action.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True when the model is one of the indexed models or the content of a surface selection
        /// overlay; edge, point and hover overlays are not checked.
        /// </summary>
        public bool IsOwner(GeometryModel3D geometryModel)
        {
            return geometryModelDefaultMaterials.ContainsKey(geometryModel) || displayedSurfaceMap.Values.Any(v => v.Content == geometryModel);
        }
        
        /// <summary>
        /// The three vertices describe a hit triangle; the first surface that reports containing
        /// them wins, so the order of Surfaces decides ties. It returns false without searching
        /// when the object cannot be selected.
        /// </summary>
        public bool TryFindSurface(Point3D vertex1, Point3D vertex2, Point3D vertex3, out Surface surface)
        {
            surface = null;

            if (!VisualObject.CanSelect)
            { return false; }
            
            foreach (Surface s in Surfaces)
            {
                if (s.DoesContain(vertex1, vertex2, vertex3))
                { surface = s; break; }
            }

            return surface != null;
        }
        
        /// <summary>
        /// Edges are matched by the triangle's centroid rather than by its vertices; for example,
        /// (0,0,0), (3,0,0) and (0,3,0) give origin (1,1,0), and the first edge for which IsClose
        /// holds is returned. Unlike TryFindSurface, this does not consult CanSelect.
        /// </summary>
        public bool TryFindEdge(Point3D vertex1, Point3D vertex2, Point3D vertex3, out EdgeBase edge)
        {
            edge = null;
            double x = (vertex1.X + vertex2.X + vertex3.X) / 3;
            double y = (vertex1.Y + vertex2.Y + vertex3.Y) / 3;
            double z = (vertex1.Z + vertex2.Z + vertex3.Z) / 3;
            GplVector origin = new GplVector(x,y,z);
            
            foreach (EdgeBase e in Edges)
            {
                if (e.IsClose(origin))
                { edge = e; break; }
            }

            return edge != null;
        }

        /// <summary>
        /// Hovering the surface that is already hovered does nothing, so repeated mouse moves over
        /// one surface do not rebuild its mesh. Otherwise any hover of any kind is removed first,
        /// and if no mesh can be built, nothing stays hovered.
        /// </summary>
        public void Hover(Surface surface)
        {
            if (surfaceHover?.Item1 == surface) 
            { return; }

            ClearHover();

            if (GetGeometryModel(surface, surfaceHoverColor, out ModelVisual3D surfaceModelVisual))
            {
                surfaceHover = new Tuple<Surface, ModelVisual3D>(surface, surfaceModelVisual);
                Visual.Children.Add(surfaceModelVisual);
            }
        }

        public void Hover(EdgeBase edge)
        {
            if (edgeHover?.Item1 == edge) 
            { return; }

            ClearHover();

            if (GetGeometryModel(edge, edgeHoverColor, out ModelVisual3D edgeModelVisual))
            {
                edgeHover = new Tuple<EdgeBase, ModelVisual3D>(edge, edgeModelVisual);
                Visual.Children.Add(edgeModelVisual);
            }
        }

        /// <summary>
        /// When no point is hovered yet, a default GplVector takes the place of the missing item,
        /// so a non-null value is always compared with the == operator of the point.
        /// </summary>
        public void Hover(GplVector point)
        {
            if ((pointHover?.Item1 ?? new GplVector()) == point) 
            { return; }

            ClearHover();

            if (GetGeometryModel(point, pointHoverColor, out ModelVisual3D pointModelVisual))
            {
                pointHover = new Tuple<GplVector, ModelVisual3D>(point, pointModelVisual);
                Visual.Children.Add(pointModelVisual);
            }
        }

        /// <summary>
        /// Removes the overlay of each hover kind from Visual and forgets it; calling it with
        /// nothing hovered does nothing.
        /// </summary>
        public void ClearHover()
        {
            var visual = edgeHover?.Item2;
            if (visual != null)
            {
                Visual.Children.Remove(visual);
                edgeHover = null;
            }

            visual = surfaceHover?.Item2;

            if (visual != null)
            {
                Visual.Children.Remove(visual);
                surfaceHover = null;
            }
            
            visual = pointHover?.Item2;

            if (visual != null)
            {
                Visual.Children.Remove(visual);
                pointHover = null;
            }
        }

        /// <summary>
        /// It replaces the whole index and records whatever materials the models carry at the time
        /// of the call, so it must run while they still show their normal materials; otherwise
        /// ClearObjectSelection would restore the highlight colour.
        /// </summary>
        protected void IndexGeometryModelForSelection(ModelVisual3D visual)
        {
            geometryModelDefaultMaterials.Clear();
            var models = visual.GetAllGeometryModels();
            foreach (GeometryModel3D geometryModel3D in models)
            {
                Tuple<Material, Material> tuple = new (geometryModel3D.Material, geometryModel3D.BackMaterial);
                geometryModelDefaultMaterials.Add(geometryModel3D, tuple);
            }
        }
        
        /// <summary>
        /// Runs the action inline when called on the application's UI thread and otherwise queues
        /// it on that dispatcher. This needs Application.Current to be set. After Dispose it
        /// silently drops the action.
        /// </summary>
        protected void BeginInvoke(Action action)
        {
            if (isDisposed)
            { return; }
            Dispatcher myDispatcher = Application.Current.Dispatcher;
            if (myDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                myDispatcher.SafeBeginInvoke(action);
            }
        }
        
        /// <summary>
        /// Kinds with no current selection are cleared first. Object selection takes precedence:
        /// while it holds, the surface, edge and point processing is skipped and only the model
        /// materials are recoloured.
        /// </summary>
        protected virtual void UpdateSelectionVisuals()
        {
            bool objectSelection = VisualObject.IsObjectSelected();
            bool surfaceSelection = VisualObject.IsSurfaceSelected();
            bool edgeSelection = VisualObject.IsEdgeSelected();
            bool pointSelection = VisualObject.IsPointSelected();

            if (!surfaceSelection)
            { ClearAllSurfaceSelections(); }
            
            if (!edgeSelection)
            { ClearAllEdgeSelections(); }
            
            if (!pointSelection)
            { ClearAllPointSelections(); }
            
            if (!objectSelection)
            { ClearObjectSelection(); }
            
            if (objectSelection)
            {
                ProcessObjectSelection();
            }
            else
            {
                if (surfaceSelection)
                { ProcessSurfaceSelection(); }
            
                if (edgeSelection)
                { ProcessEdgeSelection(); }
            
                if (pointSelection)
                { ProcessPointSelection(); }
            }
        }
        
        /// <summary>
        /// Puts back the front and back materials saved by IndexGeometryModelForSelection.
        /// </summary>
        private void ClearObjectSelection()
        {
            foreach (GeometryModel3D geometryModel3D in geometryModelDefaultMaterials.Keys)
            {
                geometryModel3D.Material = geometryModelDefaultMaterials[geometryModel3D].Item1;
                geometryModel3D.BackMaterial = geometryModelDefaultMaterials[geometryModel3D].Item2;
            }
        }
        
        private void ProcessObjectSelection()
        {
            foreach (GeometryModel3D geometryModel3D in geometryModelDefaultMaterials.Keys)
            {
                geometryModel3D.Material = objectSelectionColor;
                geometryModel3D.BackMaterial = objectSelectionColor;
            }
        }
        /// <summary>
        /// Each overlay is taken out of Visual before the map is emptied, because after Clear the
        /// map no longer knows which children to remove.
        /// </summary>
        private void ClearAllSurfaceSelections()
        {
            if (!displayedSurfaceMap.Any())
            { return; }

            foreach (KeyValuePair<Surface,ModelVisual3D> kvp in displayedSurfaceMap)
            {
                Visual.Children.Remove(kvp.Value);
            }
            
            displayedSurfaceMap.Clear();
        }

        /// <summary>
        /// Compares the selected surfaces with those already shown. For example, with {A,B}
        /// selected and {B,C} shown, C's overlay is removed, one is added for A, and B is left
        /// alone. Both lookups use Contains on arrays, so the cost grows with the product of the
        /// two counts.
        /// </summary>
        private void ProcessSurfaceSelection()
        {
            Surface[] selectedSurfaces = VisualObject.Selections.OfType<SurfaceSelection>().Cast<SurfaceSelection>().Select(s => s.Surface).ToArray();
            Surface[] displatedSurfaces = displayedSurfaceMap.Keys.ToArray();

            var surfacesToDisplay = selectedSurfaces.Where(s => !displatedSurfaces.Contains(s)).ToArray();
            var surfacesToRemove = displatedSurfaces.Where(s => !selectedSurfaces.Contains(s)).ToArray();
            
            // The map entry and the child visual are removed together, so the map always matches
            // Visual's overlay children.
            foreach (var surface in surfacesToRemove)
            {
                var modelVisual3D = displayedSurfaceMap[surface];
                displayedSurfaceMap.Remove(surface);
                Visual.Children.Remove(modelVisual3D);
            }
            
            foreach (var surface in surfacesToDisplay)
            {
                // A surface whose mesh cannot be built is not recorded, so it stays in the list to
                // display and is tried again on the next refresh.
                if (GetGeometryModel(surface, surfaceSelectionColor, out ModelVisual3D surfaceModelVisual))
                {
                    Visual.Children.Add(surfaceModelVisual);
                    displayedSurfaceMap.Add(surface, surfaceModelVisual);
                }
            }
        }
        
        /// <summary>
        /// Builds a separate visual for the surface that uses the given material on both faces, so
        /// the overlay is visible from either side and does not touch the object's own models.
        /// </summary>
        private bool GetGeometryModel(Surface surface, Material material, out ModelVisual3D surfaceModelVisual)
        {
            surfaceModelVisual = null;
            
            bool canCreateMesh = Surface.TryCreateMesh(surface, out var mesh);
            if (canCreateMesh)
            {
                var geometryModel = new GeometryModel3D
                {
                    Geometry = mesh,
                    Material = material,
                    BackMaterial = material
                };
                
                surfaceModelVisual = new ModelVisual3D();
                surfaceModelVisual.Content = geometryModel;
                // The overlay gets the object's drawing offset as its own transform so that it
                // lines up with the rendered object inside Visual.
                surfaceModelVisual.Transform = VisualizerUtils.CreateTransformGroup(VisualObject.DrawingOffset);
            }

            return canCreateMesh;
        }
        
        private void ClearAllEdgeSelections()
        {
            if (!displayedEdgeMap.Any())
            { return; }

            foreach (KeyValuePair<EdgeBase,ModelVisual3D> kvp in displayedEdgeMap)
            {
                Visual.Children.Remove(kvp.Value);
            }
            
            displayedEdgeMap.Clear();
        }

        /// <summary>
        /// Works like ProcessSurfaceSelection, comparing the selected edges with those shown and
        /// removing or adding overlays.
        /// </summary>
        private void ProcessEdgeSelection()
        {
            EdgeBase[] selectedEdges = VisualObject.Selections.OfType<EdgeSelection>().Cast<EdgeSelection>().Select(s => s.Edge).ToArray();
            EdgeBase[] displatedEdges = displayedEdgeMap.Keys.ToArray();

            var edgesToDisplay = selectedEdges.Where(s => !displatedEdges.Contains(s)).ToArray();
            var edgesToRemove = displatedEdges.Where(s => !selectedEdges.Contains(s)).ToArray();
            
            foreach (var edge in edgesToRemove)
            {
                var modelVisual3D = displayedEdgeMap[edge];
                displayedEdgeMap.Remove(edge);
                Visual.Children.Remove(modelVisual3D);
            }
            
            foreach (var edge in edgesToDisplay)
            {
                if (GetGeometryModel(edge, edgeSelectionColor, out ModelVisual3D edgeModelVisual))
                {
                    Visual.Children.Add(edgeModelVisual);
                    displayedEdgeMap.Add(edge, edgeModelVisual);
                }
            }
        }
        
        /// <summary>
        /// Edge meshes come from the edge itself; when it cannot produce one, false is returned and
        /// edgeModelVisual stays null.
        /// </summary>
        private bool GetGeometryModel(EdgeBase edge, Material material, out ModelVisual3D edgeModelVisual)
        {
            edgeModelVisual = null;
            
            bool canCreateMesh = edge.TryCreateMesh(out MeshGeometry3D mesh);
            if (canCreateMesh)
            {
                var geometryModel = new GeometryModel3D
                {
                    Geometry = mesh,
                    Material = material,
                    BackMaterial = material
                };
                
                edgeModelVisual = new ModelVisual3D();
                edgeModelVisual.Content = geometryModel;
                edgeModelVisual.Transform = VisualizerUtils.CreateTransformGroup(VisualObject.DrawingOffset);
            }

            return canCreateMesh;
        }
        
        private void ClearAllPointSelections()
        {
            if (!displayedPointMap.Any())
            { return; }

            foreach (KeyValuePair<GplVector,ModelVisual3D> kvp in displayedPointMap)
            {
                Visual.Children.Remove(kvp.Value);
            }
            
            displayedPointMap.Clear();
        }

        /// <summary>
        /// Works like ProcessSurfaceSelection; point overlays can always be built, so every newly
        /// selected point gets one.
        /// </summary>
        private void ProcessPointSelection()
        {
            GplVector[] selectedPoints = VisualObject.Selections.OfType<PointSelection>().Cast<PointSelection>().Select(s => s.Point).ToArray();
            GplVector[] displayedPoints = displayedPointMap.Keys.ToArray();

            var pointsToDisplay = selectedPoints.Where(s => !displayedPoints.Contains(s)).ToArray();
            var pointsToRemove = displayedPoints.Where(s => !selectedPoints.Contains(s)).ToArray();
            
            foreach (var point in pointsToRemove)
            {
                var modelVisual3D = displayedPointMap[point];
                displayedPointMap.Remove(point);
                Visual.Children.Remove(modelVisual3D);
            }
            
            foreach (var point in pointsToDisplay)
            {
                if (GetGeometryModel(point, pointSelectionColor, out ModelVisual3D edgeModelVisual))
                {
                    Visual.Children.Add(edgeModelVisual);
                    displayedPointMap.Add(point, edgeModelVisual);
                }
            }
        }
        
        /// <summary>
        /// Draws each point as a sphere of radius 3 with 32 divisions in each direction, in model
        /// units before the offset transform, so this overload always returns true.
        /// </summary>
        private bool GetGeometryModel(GplVector point, Material material, out ModelVisual3D pointModelVisual)
        {
            pointModelVisual = null;

            var builder = new MeshBuilder(false, false, false);
            Point3D position = new Point3D(point.X, point.Y, point.Z);
            builder.AddSphere(position, 3, 32, 32);
            
            // The mesh is left unfrozen.
            MeshGeometry3D mesh = builder.ToMesh(false);
            
            var geometryModel = new GeometryModel3D
            {
                Geometry = mesh,
                Material = material,
                BackMaterial = material
            };
                
            pointModelVisual = new ModelVisual3D();
            pointModelVisual.Content = geometryModel;
            pointModelVisual.Transform = VisualizerUtils.CreateTransformGroup(VisualObject.DrawingOffset);

            return true;
        }

        /// <summary>
        /// Forwards to the virtual hook so that subclasses can react to other property names.
        /// </summary>
        private void VisualObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnVisualObjectPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Stops listening while a subclass updates the visual's transform, so that property
        /// changes raised during the update do not refresh the selection. Each call must be paired
        /// with OnAfterVisualTransformUpdated, or the handler ends up missing or attached twice.
        /// </summary>
        protected virtual void OnBeforeVisualTransformUpdated()
        {
            VisualObject.PropertyChanged -= VisualObject_PropertyChanged;
        }

        protected virtual void OnAfterVisualTransformUpdated()
        {
            VisualObject.PropertyChanged += VisualObject_PropertyChanged;
        }
    }
}
