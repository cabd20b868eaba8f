/*
 * Hosts a Helix 3D viewport that shows the scene of the IVisualizerContext found in DataContext,
 * and turns mouse and keyboard input into camera moves, selections, hover highlights, tooltips,
 * toolbar buttons and context-menu commands. When the data context changes, handlers on the old
 * context are removed first, then the camera, toolbar and interaction mode are rebuilt, the scene
 * is refreshed and handlers on the new context are attached, in that order. The mesh generator
 * reports created and removed renderers back through callbacks; their visuals are grouped into one
 * SortingVisual3D per object Order, and the floor is resized to the scene bounds. Mouse moves
 * hit-test the viewport and record a hovered renderer plus a surface, edge or point, which the
 * selection commands read later to add or toggle selections in the scene. RenderToFile strips
 * everything except one object, writes a square PNG of the viewport and then puts the rest back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;
using Image = System.Windows.Controls.Image;
using Visual3D = System.Windows.Media.Media3D.Visual3D;
using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View
{
    public partial class VisualizerControl : IDisposable
    {
        /// <summary>
        /// The object and rectangle commands also get Ctrl and Shift left-click bindings on the
        /// viewport itself, which work in every interaction mode. The surface, edge and point
        /// commands are reached only through their plain left-click bindings, and each of those is
        /// active only in its own mode.
        /// </summary>
        private readonly PointSelectionCommand objectSelectionCommand;
        private readonly PointSelectionCommand surfaceSelectionCommand;
        private readonly PointSelectionCommand edgeSelectionCommand;
        private readonly PointSelectionCommand pointSelectionCommand;
        private readonly RectangleSelectionCommand rectangleSelectionCommand;
        /// <summary>
        /// Maps each command to the ContentControl built for it during one toolbar build. The map
        /// is emptied, and any IDisposable controls in it are disposed, at the start of every
        /// rebuild.
        /// </summary>
        private readonly Dictionary<VisualizerCommandBase, ContentControl> toolbarControlMap;
        /// <summary>
        /// Keyed by VisualObjectBase.Order. A group is added to viewport.Children the first time
        /// its Order appears and stays in the viewport even after all of its renderers are removed.
        /// </summary>
        private readonly Dictionary<int, SortingVisual3D> sortingVisual3DMap;
        /// <summary>
        /// Keyed by the command's ImageSource string, so commands that share a source share one
        /// decoded bitmap.
        /// </summary>
        private readonly Dictionary<string, Image> commandImages;
        /// <summary>
        /// These bindings are created once in the constructor, so InitializeInteractionMode can
        /// remove exactly these instances by reference before it adds the one that fits the current
        /// mode.
        /// </summary>
        private readonly MouseBinding panInputBinding;
        private readonly MouseBinding zoomInputBinding;
        private readonly MouseBinding rotateInputBinding;
        private readonly MouseBinding objectSelectionInputBinding;
        private readonly MouseBinding surfaceSelectionInputBinding;
        private readonly MouseBinding edgeSelectionInputBinding;
        private readonly MouseBinding pointSelectionInputBinding;
        private readonly MouseBinding areaSelectionInputBinding;
        private IVisualizerContext visualizerContext;
        private VisualizerMeshGenerator visualizerMeshGenerator;
        private CameraBindingHelper cameraBindingHelper;
        private ToolTip toolTip;
        private DispatcherTimer tooltipTimer;
        /// <summary>
        /// The renderer last hovered with a non-null VisualObject. TooltipTimer_Tick reads its
        /// Description when the delay runs out.
        /// </summary>
        private VisualObjectRendererBase toolTipRenderer;
        /// <summary>
        /// A non-null value here is the condition the surface, edge and point selection handlers
        /// check before acting. ClearHovering resets only this field, so the three hover fields
        /// below can keep stale values, but those values are ignored until a new hover sets this
        /// field again.
        /// </summary>
        private VisualObjectRendererBase featureHoverRenderer;
        private Surface surfaceHover;
        private EdgeBase edgeHover;
        private GplVector pointHover;
        /// <summary>
        /// Set by a right-button press while Ctrl, Alt or Shift is held. The next
        /// ContextMenuOpening reads the flag, resets it and suppresses that one menu.
        /// </summary>
        private bool isKnownShortcutPressed;

        public VisualizerControl()
        {
            InitializeComponent();

            toolbarControlMap = new Dictionary<VisualizerCommandBase, ContentControl>();
            sortingVisual3DMap = new Dictionary<int, SortingVisual3D>();
            commandImages = new Dictionary<string, Image>();

            // Ctrl+left click toggles one object and Shift+left click range-selects; the selection
            // commands run these two handlers.
            objectSelectionCommand = new PointSelectionCommand(viewport.Viewport, OnObjectSelection);
            // The surface, edge and point commands are each given an empty second handler, so only
            // their first callback does work.
            surfaceSelectionCommand = new PointSelectionCommand(viewport.Viewport, OnSurfaceSelection, (o, a) => { });
            edgeSelectionCommand = new PointSelectionCommand(viewport.Viewport, OnEdgeSelection, (o, a) => { });
            pointSelectionCommand = new PointSelectionCommand(viewport.Viewport, OnPointSelection, (o, a) => { });
            rectangleSelectionCommand = new RectangleSelectionCommand(viewport.Viewport, OnRangeSelection);

            // These two bindings sit on the viewport, not on the camera controller, so the mode
            // switching below never removes them.
            viewport.InputBindings.Add(new MouseBinding(objectSelectionCommand, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Control)));
            viewport.InputBindings.Add(new MouseBinding(rectangleSelectionCommand, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Shift)));

            // The middle-button gestures give pan, zoom and rotate through Ctrl, Shift and Alt
            // whatever the current interaction mode is.
            viewport.PanGesture2 = new MouseGesture(MouseAction.MiddleClick, ModifierKeys.Control);
            viewport.ZoomGesture2 = new MouseGesture(MouseAction.MiddleClick, ModifierKeys.Shift);
            viewport.RotateGesture2 = new MouseGesture(MouseAction.MiddleClick, ModifierKeys.Alt);

            // Every mode binding uses the same plain left click. Only one of them is added to the
            // camera controller at a time, so a plain click always has a single meaning.
            panInputBinding = new MouseBinding(CameraController.PanCommand, new MouseGesture(MouseAction.LeftClick));
            zoomInputBinding = new MouseBinding(CameraController.ZoomCommand, new MouseGesture(MouseAction.LeftClick));
            rotateInputBinding = new MouseBinding(CameraController.RotateCommand, new MouseGesture(MouseAction.LeftClick));
            objectSelectionInputBinding = new MouseBinding(objectSelectionCommand, new MouseGesture(MouseAction.LeftClick));
            surfaceSelectionInputBinding = new MouseBinding(surfaceSelectionCommand, new MouseGesture(MouseAction.LeftClick));
            edgeSelectionInputBinding = new MouseBinding(edgeSelectionCommand, new MouseGesture(MouseAction.LeftClick));
            pointSelectionInputBinding = new MouseBinding(pointSelectionCommand, new MouseGesture(MouseAction.LeftClick));
            areaSelectionInputBinding = new MouseBinding(rectangleSelectionCommand, new MouseGesture(MouseAction.LeftClick));

            // Null disables the field-of-view gesture. Rotating with the right button then
            // requires Alt, which matches the modifier test in Viewport_PreviewMouseDown.
            viewport.ChangeFieldOfViewGesture = null;
            viewport.RotateGesture = new MouseGesture(MouseAction.RightClick, ModifierKeys.Alt);

            toolTip = new ToolTip();
            // The timer is restarted on every mouse move over an object, so the tooltip opens 500
            // ms after the pointer stops moving over it.
            tooltipTimer = new DispatcherTimer();
            tooltipTimer.Interval = TimeSpan.FromMilliseconds(500);
            tooltipTimer.Tick += TooltipTimer_Tick;

            DataContextChanged += VisualizerControl_DataContextChanged;
            viewport.MouseMove += Viewport_MouseMove;
            viewport.MouseDoubleClick += Viewport_MouseDoubleClick;
            viewport.PreviewMouseDown += Viewport_PreviewMouseDown;
            viewport.ContextMenuOpening += Viewport_ContextMenuOpening;
            viewport.PreviewKeyDown += Viewport_PreviewKeyDown;

            // At this point no data context exists yet and the mesh generator is null, so the
            // floor gets its default 1500 by 1500 size at height 0.
            UpdateFloorLayout();
        }

        private void VisualizerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers are detached from the old context before the field is replaced; otherwise
            // events from a context no longer shown would keep reaching this control.
            if (visualizerContext != null)
            {
                var visualizerService = visualizerContext.VisualizerProperties;
                visualizerService.PropertyChanged -= VisualizerService_PropertyChanged;
                visualizerService.AvailableCommandsUpdated -= VisualizerService_AvailableCommandsUpdated;
                visualizerService.Scene.PropertyChanged -= Scene_PropertyChanged;
                visualizerService.Scene.VisualAdded -= Scene_VisualAdded;
                visualizerService.Scene.VisualRemoved -= Scene_VisualRemoved;
                visualizerService.CommandExecuted -= VisualizerService_CommandExecuted;
            }

            // Any DataContext that does not implement IVisualizerContext is treated the same as
            // null.
            visualizerContext = DataContext as IVisualizerContext;

            // The mesh generator is built only once, from the first non-null context and its
            // Scene, and is kept for every later context.
            if (visualizerContext != null && visualizerMeshGenerator == null)
            {
                visualizerMeshGenerator = new VisualizerMeshGenerator(visualizerContext.LogService, visualizerContext.VisualizerProperties.Scene, visualizerContext.WavefrontFileManager);
                visualizerMeshGenerator.OnRendererCreated = OnRendererCreated;
                visualizerMeshGenerator.OnRendererRemoved = OnRendererRemoved;
                visualizerMeshGenerator.OnSceneBoundsChanged = OnSceneBoundsChanged;
            }

            // These three run even when the context is null, and each of them then only clears its
            // previous state: it disposes the camera helper, empties the toolbar or removes the
            // mode bindings.
            InitializeCamera();
            InitializeToolbar();
            InitializeInteractionMode();

            UpdateScene();

            // Handlers are attached only after the scene has been refreshed, so the refresh itself
            // does not also arrive as VisualAdded events.
            if (visualizerContext != null)
            {
                var visualizerService = visualizerContext.VisualizerProperties;
                visualizerService.PropertyChanged += VisualizerService_PropertyChanged;
                visualizerService.AvailableCommandsUpdated += VisualizerService_AvailableCommandsUpdated;
                visualizerService.Scene.PropertyChanged += Scene_PropertyChanged;
                visualizerService.Scene.VisualAdded += Scene_VisualAdded;
                visualizerService.Scene.VisualRemoved += Scene_VisualRemoved;
                visualizerService.CommandExecuted += VisualizerService_CommandExecuted;
            }
            else
            {
                // With no context, every rendered object is taken off the viewport through the
                // renderer-removed callback.
                visualizerMeshGenerator?.RemoveAllFromScene();
            }
        }

        private void InitializeCamera()
        {
            // The previous helper is always disposed, including when the new context is null, so
            // it stops tying the old camera properties to the viewport.
            cameraBindingHelper?.Dispose();
            cameraBindingHelper = null;

            var properties = visualizerContext?.VisualizerProperties;
            if (properties == null)
            {
                return;
            }

            cameraBindingHelper = new CameraBindingHelper(properties, viewport);

            // The Initialized flag lives on the shared camera properties, so the zoom-to-extents
            // with zero animation time happens only once for each camera. A control that attaches
            // later keeps the view that was already set.
            if (!properties.Camera.Initialized)
            {
                viewport.ZoomExtents(0);
                properties.Camera.Initialized = true;
            }
        }

        private void InitializeToolbar()
        {
            // Toolbar controls built for the previous context are disposed if they support it, and
            // then dropped from the cache.
            foreach (var legacyControl in toolbarControlMap.Values)
            {
                (legacyControl as IDisposable)?.Dispose();
            }
            toolbarControlMap.Clear();
            toolbar.Items.Clear();

            var properties = visualizerContext?.VisualizerProperties;
            if (properties == null)
            {
                return;
            }

            // Scope is a flag set, so a command marked for both the toolbar and the context menu
            // appears in both places.
            var commands = properties.AvailableCommands.Where(c => (c.Scope & VisualizerCommandScope.Toolbar) == VisualizerCommandScope.Toolbar).ToArray();
            foreach (var command in commands)
            {
                var visualControl = GetCommandVisualControl(command);
                if (visualControl != null)
                {
                    toolbar.Items.Add(visualControl);
                }
            }
        }

        private object GetCommandVisualControl(VisualizerCommandBase command)
        {
            // Separators are built fresh on every call and are not cached.
            if (command is SeparatorCommand separatorCommand)
            {
                var separatorControl = new Separator()
                {
                    Margin = separatorCommand.Margin
                };
                return separatorControl;
            }

            ContentControl control = null;
            // Because the map is cleared before each build, a cache hit happens only when the same
            // command instance appears twice in one list; both places then receive the same
            // control.
            if (toolbarControlMap.ContainsKey(command))
            {
                control = toolbarControlMap[command];
            }
            else
            {
                var templateName = command.ControlTemplateName;

                // FindResource throws when the key is missing. This type test only skips resources
                // that exist but are not DataTemplates, and such commands get no toolbar control.
                if (FindResource(templateName) is DataTemplate dataTemplate)
                {
                    control = new ContentControl();
                    // The command becomes the content, so the template binds directly to the
                    // command's properties.
                    control.Content = command;
                    control.ContentTemplate = dataTemplate;

                    toolbarControlMap.Add(command, control);
                }
            }

            return control;
        }

        /// <summary>
        /// Images are cached by source string; a later call gets a new Image over the cached
        /// bitmap, because an element can be the icon of only one menu item.
        /// </summary>
        private Image GetCommandImage(VisualizerCommandBase command)
        {
            if (string.IsNullOrEmpty(command.ImageSource))
            {
                return null;
            }

            // The cached Image object itself is handed out only on the first call; later calls
            // wrap its Source in a new 16 by 16 Image.
            if (commandImages.ContainsKey(command.ImageSource))
            {
                return new Image { Source = commandImages[command.ImageSource].Source, Width = 16, Height = 16 };
            }

            // The source may be relative or absolute, for example a pack URI or a file path.
            var bimg = new BitmapImage(new Uri(command.ImageSource, UriKind.RelativeOrAbsolute));
            var img = new Image { Source = bimg, Width = 16, Height = 16 };
            commandImages.Add(command.ImageSource, img);
            return img;
        }

        private void InitializeInteractionMode()
        {
            if (viewport.CameraController == null)
            {
                return; //hacking around something inside helixtoolkit
            }

            // All eight mode bindings are removed first, and removing one that is not present has
            // no effect. Exactly one binding, or none for the default mode, is then active for a
            // plain left click.
            viewport.CameraController.InputBindings.Remove(panInputBinding);
            viewport.CameraController.InputBindings.Remove(zoomInputBinding);
            viewport.CameraController.InputBindings.Remove(rotateInputBinding);
            viewport.CameraController.InputBindings.Remove(objectSelectionInputBinding);
            viewport.CameraController.InputBindings.Remove(surfaceSelectionInputBinding);
            viewport.CameraController.InputBindings.Remove(edgeSelectionInputBinding);
            viewport.CameraController.InputBindings.Remove(pointSelectionInputBinding);
            viewport.CameraController.InputBindings.Remove(areaSelectionInputBinding);

            // Null means there is no context or no properties. The cursor and bindings are then
            // left as they were after the removals above.
            var mode = visualizerContext?.VisualizerProperties?.InteractionMode;
            if (mode == null)
            {
                return;
            }

            switch (visualizerContext.VisualizerProperties.InteractionMode)
            {
                case InteractionMode.Pan:
                    viewport.Cursor = viewport.PanCursor;
                    viewport.CameraController.InputBindings.Add(panInputBinding);
                    break;
                case InteractionMode.Zoom:
                    viewport.Cursor = viewport.ZoomCursor;
                    viewport.CameraController.InputBindings.Add(zoomInputBinding);
                    break;
                case InteractionMode.Rotate:
                    viewport.Cursor = viewport.RotateCursor;
                    viewport.CameraController.InputBindings.Add(rotateInputBinding);
                    break;
                case InteractionMode.ObjectSelection:
                    // The selection modes clear the cursor, so the viewport's inherited or default
                    // cursor applies again.
                    viewport.Cursor = null;
                    viewport.CameraController.InputBindings.Add(objectSelectionInputBinding);
                    break;
                case InteractionMode.SurfaceSelection:
                    viewport.Cursor = null;
                    viewport.CameraController.InputBindings.Add(surfaceSelectionInputBinding);
                    break;
                case InteractionMode.EdgeSelection:
                    viewport.Cursor = null;
                    viewport.CameraController.InputBindings.Add(edgeSelectionInputBinding);
                    break;
                case InteractionMode.PointSelection:
                    viewport.Cursor = null;
                    viewport.CameraController.InputBindings.Add(pointSelectionInputBinding);
                    break;
                case InteractionMode.AreaSelection:
                    viewport.Cursor = null;
                    viewport.CameraController.InputBindings.Add(areaSelectionInputBinding);
                    break;
                default:
                    viewport.Cursor = null;
                    break;
            }
        }

        private void UpdateScene()
        {
            // The field is copied into a local once, so the null check and the calls below use the
            // same reference.
            var meshGenerator = visualizerMeshGenerator;
            if (meshGenerator == null)
            {
                return;
            }

            meshGenerator.RefreshScene();
            UpdateFloorDisplay();
        }

        private void UpdateFloorDisplay()
        {
            // The floor stays visible when there is no context, no properties or no scene, because
            // of the true default.
            floor.Visible = visualizerContext?.VisualizerProperties?.Scene?.ShowFloor ?? true;
        }

        private void AddToScene(VisualObjectBase visualObject)
        {
            visualizerMeshGenerator?.AddToScene(visualObject);
        }

        private void RemoveFromScene(VisualObjectBase visualObject)
        {
            visualizerMeshGenerator?.RemoveFromScene(visualObject);
        }

        private void OnRendererCreated(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            // A null renderer means nothing was created for this object, so neither the group map
            // nor the floor is touched.
            if (renderer == null)
            {
                return;
            }

            SortingVisual3D sortingVisual3D;
            // Renderers are grouped by Order. For example, two objects with Order 3 share one
            // SortingVisual3D, while an object with Order 5 gets its own group, added after it to
            // viewport.Children.
            if (!sortingVisual3DMap.ContainsKey(visualObject.Order))
            {
                sortingVisual3D = new SortingVisual3D();
                sortingVisual3DMap.Add(visualObject.Order, sortingVisual3D);
                viewport.Children.Add(sortingVisual3D);
            }
            else
            {
                sortingVisual3D = sortingVisual3DMap[visualObject.Order];
            }

            // The floor is resized after every addition, because the new visual can extend the
            // scene bounds.
            sortingVisual3D.Children.Add(renderer.Visual);
            UpdateFloorLayout();
        }

        private void OnRendererRemoved(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null)
            {
                return;
            }

            if (sortingVisual3DMap.ContainsKey(visualObject.Order))
            {
                // Only the visual is detached here; the group stays in the viewport even when it
                // becomes empty.
                sortingVisual3DMap[visualObject.Order].Children.Remove(renderer.Visual);
            }

            // This control disposes the renderer after detaching it, so the renderer must not be
            // reused after removal.
            renderer.Dispose();
            UpdateFloorLayout();
        }

        private void OnSceneBoundsChanged()
        {
            UpdateFloorLayout();
        }

        private void UpdateFloorLayout()
        {
            var meshGenerator = visualizerMeshGenerator;

            // These defaults apply when there is no generator or the bounds are empty: a 1500 by
            // 1500 floor at height 0.
            var floorLength = 1500d;
            var floorOffset = 0d;

            if (meshGenerator != null)
            {
                var bounds = meshGenerator.CalculateBounds();
                if (!bounds.IsEmpty)
                {
                    // Calculate the floor dimensions. The floor needs to be large enough to contain
                    // the model, but also needs to stretch towards the Y axis. To do this we
                    // first calculate the maximum range of the model in positive and negative directions
                    var boundsMaxX = Math.Max(Math.Abs(bounds.X + bounds.SizeX), Math.Abs(bounds.Y + bounds.SizeY));
                    // Example: X = -100, Y = -200, SizeX = 600, SizeY = 300 gives boundsMaxX =
                    // max(500, 100) = 500 and boundsMaxY = max(100, 200) = 200. The next step then
                    // takes 500.
                    var boundsMaxY = Math.Max(Math.Abs(bounds.X), Math.Abs(bounds.Y));
                    // Then we take the maximum of these two to make sure we're always large enough
                    // (ideally we would have some logic depending on the direction of the
                    // camera, but this will do))
                    var movementFloorLength = Math.Max(Math.Abs(boundsMaxX), Math.Abs(boundsMaxY));
                    // Then we round it to the nearest arbitrary "round number" based on our
                    // calculated grid size
                    var floorMultiplier = 250.0;
                    // Then we round to the nearest multiple of floorMultiplier and multiply that
                    // by 2
                    floorLength = 2.0 * (Math.Ceiling(movementFloorLength / floorMultiplier) * floorMultiplier);
                    // And finally ensure that it's never less that 1500
                    floorLength = floorLength < 1500.0 ? 1500.0 : floorLength;

                    // Adjust the floor position to account for the model being positioned below it
                    // this could happen if all "Side" type recipe steps are deleted, as the model
                    // cannot be positioned below the rest
                    if (floorOffset > bounds.Z)
                    {
                        // The floor only ever moves down. It stays at 0 unless the bounds start
                        // below zero, for example it goes to -40 when bounds.Z is -40.
                        floorOffset = bounds.Z;
                    }
                }
            }

            floor.Width = floorLength;
            floor.Length = floorLength;

            // The transform translates only along Z, so the floor stays centred on the X and Y
            // origin.
            var floorTransform = new GplTransform(0, 0, floorOffset);
            floor.Transform = VisualizerUtils.CreateTransformGroup(floorTransform);
        }

        private void OnSurfaceSelection(object sender, ModelsSelectedEventArgs e)
        {
            // The hover fields are copied into locals so the check and the selection built next
            // use the same pair of values.
            var featureHoverRendererLocal = featureHoverRenderer;
            var surfaceHoverLocal = surfaceHover;

            // No hover, or a hover from another mode, means the click does nothing. ClearHovering
            // nulls only the renderer, and that is enough to block a click after the hover was
            // cleared.
            if (featureHoverRendererLocal == null || surfaceHoverLocal == null)
            {
                return;
            }

            var selection = new SurfaceSelection(featureHoverRendererLocal.VisualObject, surfaceHoverLocal);
            // The match uses the object and surface references, so clicking a surface that is
            // already selected removes that selection instead of adding a second one.
            ProcessSelection(selection, item => item.VisualObject == selection.VisualObject && item.Surface == selection.Surface);

            // The highlight is cleared after the click; the next mouse move sets it again if the
            // pointer is still over a feature.
            ClearHovering();
        }

        private void OnEdgeSelection(object sender, ModelsSelectedEventArgs e)
        {
            var featureHoverRendererLocal = featureHoverRenderer;
            var edgeHoverLocal = edgeHover;

            if (featureHoverRendererLocal == null || edgeHoverLocal == null)
            {
                return;
            }

            var selection = new EdgeSelection(featureHoverRendererLocal.VisualObject, edgeHoverLocal);
            ProcessSelection(selection, item => item.VisualObject == selection.VisualObject && item.Edge == selection.Edge);

            ClearHovering();
        }

        private void OnPointSelection(object sender, ModelsSelectedEventArgs e)
        {
            var featureHoverRendererLocal = featureHoverRenderer;
            var pointHoverLocal = pointHover;

            if (featureHoverRendererLocal == null || pointHoverLocal == null)
            {
                return;
            }

            var selection = new PointSelection(featureHoverRendererLocal.VisualObject, pointHoverLocal);
            ProcessSelection(selection, item => item.VisualObject == selection.VisualObject && item.Point == selection.Point);

            ClearHovering();
        }

        private void OnObjectSelection(object sender, VisualsSelectedEventArgs e)
        {
            var visualObjects = new List<VisualObjectBase>();

            // A plain or Ctrl click toggles at most one object: the first selectable one in the
            // order the command reports its visuals.
            var visuals = GetSelectableVisuals(e);
            var selectableItems = GetSelectableVisualObjects(visuals);
            if (selectableItems.Any())
            {
                visualObjects.Add(selectableItems.First());
            }

            // Toggle is true here. With no selectable hit the list is empty, and the call then
            // changes nothing.
            OnObjectSelection(visualObjects, true);
        }

        private void OnRangeSelection(object sender, VisualsSelectedEventArgs e)
        {
            var visuals = GetSelectableVisuals(e);
            var selectableItems = GetSelectableVisualObjects(visuals);

            // A rectangle replaces the whole object selection with what it covers, including an
            // empty set that clears it.
            OnObjectSelection(selectableItems, false);
        }

        private Visual3D[] GetSelectableVisuals(VisualsSelectedEventArgs e)
        {
            // The match is on the exact runtime type, so only these two manipulator types are
            // skipped. Subclasses of them are not.
            Type[] unSelectableVisuals = { typeof(TranslateManipulator), typeof(RotateManipulator) };
            var visuals = e.SelectedVisuals.Where(v => !unSelectableVisuals.Contains(v.GetType())).ToArray();
            return visuals;
        }

        private void OnObjectSelection(IEnumerable<VisualObjectBase> selectedItems, bool toggle)
        {
            var visualizerService = visualizerContext?.VisualizerProperties;
            if (visualizerService == null)
            {
                return;
            }

            // The surface, edge and point selections of the hit objects are dropped first, so an
            // object never holds both a feature selection and a freshly toggled object selection.
            var existingObjectSelections = selectedItems.SelectMany(s => s.Selections).Where(s => !(s is ObjectSelection)).ToArray();
            visualizerService.Scene.RemoveSelection(existingObjectSelections);

            if (toggle)
            {
                // Example for toggling: with {A, B} selected, a click on A removes A and leaves
                // {B}. A click on C adds C and gives {A, B, C}.
                var selected = selectedItems.Where(s => visualizerService.Scene.SelectedVisualObjects.Contains(s)).ToArray();
                var unselected = selectedItems.Where(s => !visualizerService.Scene.SelectedVisualObjects.Contains(s)).Select(s => new ObjectSelection(s)).ToArray();

                visualizerService.Scene.RemoveSelection(selected);
                visualizerService.Scene.AddSelection(unselected);
            }
            else
            {
                // Example for a range: with {A, B} selected and a rectangle over {B, C}, A is
                // deselected and C is added, so the result is {B, C}. B keeps its existing
                // selection object.
                var antiSelected = visualizerService.Scene.SelectedVisualObjects.Where(so => !selectedItems.Contains(so)).ToArray();
                visualizerService.Scene.RemoveSelection(antiSelected);

                var unselected = selectedItems.Where(si => !visualizerService.Scene.SelectedVisualObjects.Contains(si)).Select(si => new ObjectSelection(si)).ToArray();
                visualizerService.Scene.AddSelection(unselected);
            }
        }

        private VisualObjectBase[] GetSelectableVisualObjects(IEnumerable<Visual3D> visuals)
        {
            var visualizerService = visualizerContext?.VisualizerProperties;
            var meshGenerator = visualizerMeshGenerator;
            if (visualizerService == null || meshGenerator == null)
            {
                return new VisualObjectBase[0];
            }

            var list = new List<VisualObjectBase>();

            foreach (var visual in visuals)
            {
                // Visuals without a known renderer, or whose renderer is not selectable, are
                // skipped.
                var renderer = meshGenerator.GetRendererForVisual(visual);
                if (renderer != null && renderer.IsSelectable)
                {
                    list.Add(renderer.VisualObject);
                }
            }

            // Several visuals can belong to one object, so duplicates are collapsed before the
            // object's own CanSelect test is applied.
            var distinct = list.Distinct().ToArray();
            var selectableItems = distinct.Where(i => i.CanSelect).ToArray();
            return selectableItems;
        }

        private void VisualizerService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the interaction mode matters here; other property changes are
            // ignored.
            if (e.PropertyName == nameof(IVisualizerProperties.InteractionMode))
            {
                InitializeInteractionMode();
            }
        }

        private void VisualizerService_AvailableCommandsUpdated(object sender, EventArgs e)
        {
            var properties = visualizerContext?.VisualizerProperties;
            if (properties == null)
            {
                return;
            }

            try
            {
                // The handler is detached while the toolbar is rebuilt, so an
                // AvailableCommandsUpdated raised during the rebuild does not call it again
                // recursively. The finally block reattaches it even if the rebuild throws.
                properties.AvailableCommandsUpdated -= VisualizerService_AvailableCommandsUpdated;
                InitializeToolbar();
            }
            finally
            {
                properties.AvailableCommandsUpdated += VisualizerService_AvailableCommandsUpdated;
            }
        }

        private void Scene_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any scene property change re-reads ShowFloor, because the property name is not
            // checked.
            UpdateFloorDisplay();
        }

        private void Scene_VisualAdded(VisualObjectBase visualObject)
        {
            AddToScene(visualObject);
        }

        private void Scene_VisualRemoved(VisualObjectBase visualObject)
        {
            RemoveFromScene(visualObject);
        }

        private void VisualizerService_CommandExecuted(object sender, EventArgs e)
        {
            // Only viewport commands receive the viewport; other commands need nothing from this
            // control after they run.
            if (sender is VisualizerViewPortCommandBase viewPortCommand)
            {
                viewPortCommand.ProcessViewPort(viewport);
            }
        }

        private void Viewport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click with the left button counts.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var hitPoint = e.GetPosition(viewport);

                var hitResults = HitTest(hitPoint);

                // The first hit whose object can be selected receives the double click, and hits
                // behind it are ignored.
                foreach (var result in hitResults)
                {
                    var visualHit = result.VisualHit;
                    if (visualHit != null)
                    {
                        var visualObject = visualizerMeshGenerator?.GetRendererForVisual(visualHit)?.VisualObject;
                        if (visualObject != null && visualObject.CanSelect)
                        {
                            visualObject.OnMouseDoubleClick();
                            return;
                        }
                    }
                }
            }
        }

        private void Viewport_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is reset on every press, so it reflects only the most recent right-button
            // press.
            isKnownShortcutPressed = false;
            if (e.RightButton == MouseButtonState.Pressed)
            {
                isKnownShortcutPressed = Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                         Keyboard.IsKeyDown(Key.RightCtrl) ||
                                         Keyboard.IsKeyDown(Key.LeftAlt) ||
                                         Keyboard.IsKeyDown(Key.RightAlt) ||
                                         Keyboard.IsKeyDown(Key.LeftShift) ||
                                         Keyboard.IsKeyDown(Key.RightShift);

                // Without a modifier the right press is marked handled, so it does not reach the
                // viewport's own gesture handling. With Ctrl, Alt or Shift held it passes through,
                // for example to the Alt+right-click rotate gesture, and the following context
                // menu is suppressed.
                e.Handled = !isKnownShortcutPressed;
            }
        }

        private void Viewport_MouseMove(object sender, MouseEventArgs e)
        {
            var meshGenerator = visualizerMeshGenerator;
            if (meshGenerator == null)
            {
                return;
            }

            var mousePosition = e.GetPosition(viewport);

            // The hits are walked in the order HitTest returns them. The tooltip goes to the first
            // hit with a renderer, and the feature hover goes to the first hit whose renderer
            // matches the current mode.
            var rayHits = HitTest(mousePosition);

            var toolTipHandled = false;
            var featureHoverHandled = false;

            foreach (var rayHit in rayHits)
            {
                var visualHit = rayHit.VisualHit;
                if (visualHit != null)
                {
                    var renderer = meshGenerator?.GetRendererForVisual(visualHit);
                    if (renderer != null)
                    {
                        if (!toolTipHandled)
                        {
                            toolTipHandled = HandleToolTipHover(renderer);
                        }

                        if (!featureHoverHandled)
                        {
                            featureHoverHandled = HandleFeatureHover(rayHit, renderer);
                        }

                        // Both checks, here and after the inner block, stop the loop as soon as
                        // both tasks have been done.
                        if (toolTipHandled && featureHoverHandled)
                        {
                            break;
                        }
                    }
                }

                if (toolTipHandled && featureHoverHandled)
                {
                    break;
                }
            }

            // When nothing under the pointer had a renderer with an object, the pending tooltip is
            // cancelled and any open tooltip is closed.
            if (!toolTipHandled)
            {
                tooltipTimer.Stop();
                toolTip.IsOpen = false;
            }

            // In modes other than surface, edge and point selection, feature hover is never
            // handled, so this clears the highlight on every move.
            if (!featureHoverHandled)
            {
                ClearHovering();
            }
        }

        private void Viewport_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The right press carried a modifier and was used as a camera gesture, so the menu is
            // skipped once.
            if (isKnownShortcutPressed)
            {
                isKnownShortcutPressed = false;
                e.Handled = true;
                return;
            }

            viewportContextMenu.Items.Clear();

            var properties = visualizerContext?.VisualizerProperties;
            if (properties == null)
            {
                // Marking the event handled with no context or no commands keeps an empty menu
                // from opening.
                e.Handled = true;
                return;
            }

            var commands = properties.AvailableCommands.Where(c => (c.Scope & VisualizerCommandScope.ContextMenu) == VisualizerCommandScope.ContextMenu).ToArray();
            if (commands.Length == 0)
            {
                e.Handled = true;
                return;
            }

            // Category submenus are sorted by name and added before uncategorized commands. For
            // example, categories "View" and "Edit" plus one command without a category give Edit,
            // View and then that command.
            var categoryMenuItems = commands
                .Where(s => !string.IsNullOrEmpty(s.Category))
                .Select(s => s.Category)
                .Distinct()
                .OrderBy(s => s)
                .Select(s => new MenuItem() { Header = s })
                .ToArray();

            foreach (var categoryMenuItem in categoryMenuItems)
            {
                viewportContextMenu.Items.Add(categoryMenuItem);
            }

            foreach (var command in commands)
            {
                var menuItem = new MenuItem();
                menuItem.Header = command.ShortName;
                menuItem.Command = command.CommandHandle;
                // Each menu item gets its own Image from GetCommandImage, because a WPF element
                // can be the icon of only one item.
                menuItem.Icon = GetCommandImage(command);

                if (command.GestureKey != Key.None)
                {
                    menuItem.InputGestureText = ConvertKeyToInputGestureText(command.GestureKey, command.GestureModifier);
                }

                // The lookup is by header text, so a command lands in the submenu whose header
                // equals its Category. A null or empty category finds no submenu and goes to the
                // top level.
                var categoryMenuItem = categoryMenuItems.FirstOrDefault(mi => mi.Header?.ToString() == command.Category);
                if (categoryMenuItem != null)
                {
                    categoryMenuItem.Items.Add(menuItem);
                }
                else
                {
                    viewportContextMenu.Items.Add(menuItem);
                }
            }
        }

        private void Viewport_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var properties = visualizerContext?.VisualizerProperties;
            if (properties == null)
            {
                return;
            }

            // A bare Alt press is marked handled so it goes no further. A command match below can
            // still act on it.
            if ((e.SystemKey == Key.LeftAlt) || (e.SystemKey == Key.RightAlt))
            {
                e.Handled = true;
            }

            // This uses the full Commands list, not AvailableCommands, so shortcuts work for
            // commands that have no toolbar or menu entry.
            foreach (var command in properties.Commands)
            {
                if (command.GestureKey != Key.None)
                {
                    // While Alt is held, WPF reports the key as Key.System and puts the real key
                    // in SystemKey, so both fields are compared. The modifiers must match exactly:
                    // a command bound to Ctrl+S does not fire on Ctrl+Shift+S. Only the first
                    // matching command runs.
                    if ((command.GestureKey == e.Key || command.GestureKey == e.SystemKey) && command.GestureModifier == Keyboard.Modifiers)
                    {
                        command.Execute();
                        e.Handled = true;
                        break;
                    }
                }
            }
        }

        private void TooltipTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so it fires only once for each hover; the next mouse
            // move restarts it.
            tooltipTimer.Stop();
            string description = toolTipRenderer?.VisualObject?.Description;
            // Objects with no description, or a null hovered renderer, open no tooltip.
            if (!string.IsNullOrEmpty(description))
            {
                toolTip.Content = description;
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                toolTip.IsOpen = true;
            }
        }

        /// <summary>
        /// For the export, everything except the given object is taken out: manipulators, other
        /// renderers, floor and axes. After the export they are put back and the floor and axes are
        /// set to visible, also when ExportToFile throws.
        /// </summary>
        public void RenderToFile(VisualObjectBase visualObjectBase, string fileName, Color backgroundColor)
        {
            // Manipulators are collected and detached first. Each one is stored under its own
            // parent so it can be put back into that same parent.
            Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToRemove = RemoveAllManipulators();

            // Only renderers that are displayed and belong to a known Order group are detached.
            // The given object stays in its group.
            Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> objectsToRemove = RemoveObjects(visualObjectBase);

            floor.Visible = false;
            originXAxis.Visible = false;
            originYAxis.Visible = false;
            originZAxis.Visible = false;

            try
            {
                ExportToFile(fileName, backgroundColor);
            }
            finally
            {
                // Restored visuals are appended to their parents' child lists, so their position
                // among siblings can change after an export.
                AddManipulators(manipulatorsToRemove);

                AddObjects(objectsToRemove);

                floor.Visible = true;
                originXAxis.Visible = true;
                originYAxis.Visible = true;
                originZAxis.Visible = true;
            }
        }

        private void ExportToFile(string fileName, Color backgroundColor)
        {
            SolidColorBrush brush = new SolidColorBrush(backgroundColor);

            Viewport3D viewport3D = viewport.Viewport;
            // The size comes from the viewport's current on-screen layout, truncated to whole
            // pixels.
            int originalWidth = (int)viewport.ActualWidth;
            int originalHeight = (int)viewport.ActualHeight;

            int increment = 5; // Adjust as needed for higher resolution

            int newWidth = originalWidth * increment;
            // Example: a 400 × 300 viewport is rendered at 2000 × 1500.
            int newHeight = originalHeight * increment;

            BitmapSource fullResBitmap = Viewport3DHelper.RenderBitmap(viewport3D, newWidth, newHeight, brush, 1);

            // The crop is the largest centred square. For 2000 × 1500 that is size 1500, x = (2000
            // - 1500) / 2 = 250 and y = 0.
            int size = Math.Min(newWidth, newHeight);
            int x = (newWidth - size) / 2;
            int y = (newHeight - size) / 2;

            Int32Rect cropRect = new Int32Rect(x, y, size, size);

            CroppedBitmap croppedBitmap = new CroppedBitmap(fullResBitmap, cropRect);

            // FileMode.Create overwrites an existing file of the same name.
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));
                encoder.Save(stream);
            }
        }

        private Dictionary<ModelVisual3D, List<Visual3D>> RemoveAllManipulators()
        {
            var manipulatorsToRemove = new Dictionary<ModelVisual3D, List<Visual3D>>();
            // The search starts at every top-level child of the viewport and recurses through
            // nested ModelVisual3D children.
            foreach (var visual3D in viewport.Children)
            {
                FindManipulators(visual3D, manipulatorsToRemove);
            }

            // Children are removed only after the whole search, so no Children collection is
            // changed while it is being enumerated.
            foreach (var kvp in manipulatorsToRemove)
            {
                var modelVisual3D = kvp.Key;
                foreach (var visual in kvp.Value)
                {
                    modelVisual3D.Children.Remove(visual);
                }
            }

            return manipulatorsToRemove;
        }

        private void AddManipulators(Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToAdd)
        {
            foreach (var kvp in manipulatorsToAdd)
            {
                var modelVisual3D = kvp.Key;
                foreach (var manipulator in kvp.Value)
                {
                    modelVisual3D.Children.Add(manipulator);
                }
            }
        }

        private Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> RemoveObjects(VisualObjectBase visualObjectBase)
        {
            // Objects are compared by reference, so only the exact instance passed in is kept on
            // screen.
            var displayables = visualizerMeshGenerator.DisplayedObjects
                .Where(obj => !ReferenceEquals(obj, visualObjectBase))
                .ToArray();

            var objectsToRemove = new Dictionary<SortingVisual3D, List<VisualObjectRendererBase>>();

            foreach (var displayable in displayables)
            {
                var renderer = visualizerMeshGenerator.GetRendererForVisualObject(displayable);

                // An object with no renderer, or whose Order has no group, is left in place and is
                // not restored later.
                if (renderer != null && sortingVisual3DMap.ContainsKey(displayable.Order))
                {
                    var sortingVisual3D = sortingVisual3DMap[displayable.Order];
                    sortingVisual3D.Children.Remove(renderer.Visual);

                    if (!objectsToRemove.ContainsKey(sortingVisual3D))
                    {
                        objectsToRemove.Add(sortingVisual3D, new List<VisualObjectRendererBase>());
                    }

                    objectsToRemove[sortingVisual3D].Add(renderer);
                }
            }

            return objectsToRemove;
        }

        private void AddObjects(Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> objectsToAdd)
        {
            foreach (var kvp in objectsToAdd)
            {
                var sortingVisual3D = kvp.Key;
                foreach (var manipulator in kvp.Value)
                {
                    // The renderers are reattached to the same groups they were taken from.
                    sortingVisual3D.Children.Add(manipulator.Visual);
                }
            }
        }

        private void FindManipulators(Visual3D parent, Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToRemove)
        {
            if (parent is ModelVisual3D modelVisual3D)
            {
                foreach (var child in modelVisual3D.Children)
                {
                    // A manipulator is recorded under its direct parent. The recursion still
                    // descends into it, so manipulators nested inside other manipulators are
                    // recorded under their own parents too.
                    if (child is Manipulator)
                    {
                        if (!manipulatorsToRemove.ContainsKey(modelVisual3D))
                        {
                            manipulatorsToRemove.Add(modelVisual3D, new List<Visual3D>());
                        }

                        manipulatorsToRemove[modelVisual3D].Add(child);
                    }

                    FindManipulators(child, manipulatorsToRemove);
                }
            }
        }

        private RayMeshGeometry3DHitTestResult[] HitTest(Point mousePosition)
        {
            var hitResults = new List<RayMeshGeometry3DHitTestResult>();

            // A null filter means every visual is tested. The callback always returns Continue, so
            // every hit along the ray is collected, not only the first.
            VisualTreeHelper.HitTest(
                viewport.Viewport,
                null,
                result =>
                {
                    if (result is RayMeshGeometry3DHitTestResult rayResult)
                    {
                        bool shouldAdd = false;

                        // MeshElement3D is tested before ModelVisual3D because it is also a
                        // ModelVisual3D. In the other order, hidden meshes would be accepted by
                        // the plain ModelVisual3D case.
                        if (rayResult.VisualHit is UIElement3D visual)
                        {
                            shouldAdd = visual.Visibility == Visibility.Visible;
                        }
                        else if (rayResult.VisualHit is MeshElement3D mesh)
                        {
                            shouldAdd = mesh.Visible;
                        }
                        else if (rayResult.VisualHit is ModelVisual3D)
                        {
                            // Other ModelVisual3D hits have no visibility property to check here
                            // and are always kept. Hits on any other visual type are dropped.
                            shouldAdd = true;
                        }

                        if (shouldAdd)
                        {
                            hitResults.Add(rayResult);
                        }
                    }
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(mousePosition));

            return hitResults.ToArray();
        }

        private string ConvertKeyToInputGestureText(Key key, ModifierKeys modifiers)
        {
            var text = string.Empty;
            // Modifiers are always written in the order Ctrl, Shift, Alt, Win, each followed by a
            // plus sign.
            if (modifiers.HasFlag(ModifierKeys.Control))
            {
                text += "Ctrl+";
            }

            if (modifiers.HasFlag(ModifierKeys.Shift))
            {
                text += "Shift+";
            }

            if (modifiers.HasFlag(ModifierKeys.Alt))
            {
                text += "Alt+";
            }

            if (modifiers.HasFlag(ModifierKeys.Windows))
            {
                text += "Win+";
            }

            switch (key)
            {
                case Key.D0:
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    {
                        // Digit keys are named D0 to D9, so the leading character is dropped.
                        // Key.D5 with Control and Shift gives "Ctrl+Shift+5".
                        var keyStr = key.ToString();

                        if (keyStr.Length > 1)
                        {
                            keyStr = keyStr.Substring(1);
                        }
                        text += keyStr;
                        break;
                    }

                default:
                    // Other keys use their enum name as it is, for example Key.F2 gives "F2".
                    text += key.ToString();
                    break;
            }

            return text;
        }

        private bool TryGetVertexes(RayMeshGeometry3DHitTestResult rayHit, MeshGeometry3D meshGeometry, out Point3D point1, out Point3D point2, out Point3D point3)
        {
            // All three indices of the hit triangle must lie in 0 to Positions.Count - 1;
            // otherwise the triangle cannot be read.
            if (rayHit.VertexIndex1 < 0 || rayHit.VertexIndex1 > meshGeometry.Positions.Count - 1 ||
                rayHit.VertexIndex2 < 0 || rayHit.VertexIndex2 > meshGeometry.Positions.Count - 1 ||
                rayHit.VertexIndex3 < 0 || rayHit.VertexIndex3 > meshGeometry.Positions.Count - 1)
            {
                // On failure the out values are set to the origin and must not be used.
                point1 = point2 = point3 = new Point3D();
                return false;
            }

            point1 = meshGeometry.Positions[rayHit.VertexIndex1];
            point2 = meshGeometry.Positions[rayHit.VertexIndex2];
            point3 = meshGeometry.Positions[rayHit.VertexIndex3];

            return true;
        }

        private void ProcessSelection<T>(T selection, Func<T, bool> matchChecker) where T : SelectionBase
        {
            var visualizerService = visualizerContext?.VisualizerProperties;
            if (visualizerService == null)
            {
                return;
            }

            // Feature selection replaces any whole-object selection of the same object, so the two
            // kinds are not held together.
            var currentSelections = selection.VisualObject.Selections.OfType<ObjectSelection>().ToArray();
            visualizerService.Scene.RemoveSelection(currentSelections);

            // Toggle: when a matching selection of the same type already exists, it is removed and
            // the new selection object is discarded; otherwise the new one is added.
            var alreadySelected = visualizerService.Scene.Selections.OfType<T>().FirstOrDefault(s => matchChecker(s));
            if (alreadySelected != null)
            {
                visualizerService.Scene.RemoveSelection(alreadySelected);
            }
            else
            {
                visualizerService.Scene.AddSelection(selection);
            }
        }

        private bool HandleToolTipHover(VisualObjectRendererBase renderer)
        {
            var handled = false;

            // A renderer without an object gives no tooltip and lets the search move on to hits
            // further along the ray.
            if (renderer.VisualObject != null)
            {
                toolTipRenderer = renderer;
                tooltipTimer.Stop();
                // Stopping before starting restarts the 500 ms delay from this move.
                tooltipTimer.Start();

                handled = true;
            }

            return handled;
        }

        private bool HandleFeatureHover(RayMeshGeometry3DHitTestResult hitResult, VisualObjectRendererBase renderer)
        {
            var visualizerService = visualizerContext?.VisualizerProperties;
            if (visualizerService == null)
            {
                return false;
            }

            var handled = false;

            switch (visualizerService.InteractionMode)
            {
                case InteractionMode.PointSelection:
                    // The three corners of the hit triangle are used to look up which edge or
                    // surface of the renderer the triangle belongs to.
                    handled = TryGetVertexes(hitResult, hitResult.MeshHit, out var point1, out var point2, out var point3);
                    if (handled)
                    {
                        // In point mode a hit on either an edge or a surface counts. The stored
                        // hover, however, is the exact hit point on the ray, not the found
                        // feature.
                        handled = renderer.TryFindEdge(point1, point2, point3, out var edge);
                        if (!handled)
                        {
                            handled = renderer.TryFindSurface(point1, point2, point3, out var surface);
                        }

                        if (handled)
                        {
                            // Moving onto another renderer first clears the old renderer's
                            // highlight, so only one renderer shows hover at a time.
                            if (ReferenceEquals(featureHoverRenderer, renderer) == false)
                            {
                                Console.WriteLine("Feature Hover Renderer Change");
                                ClearHovering();
                            }

                            Console.WriteLine("Set");

                            featureHoverRenderer = renderer;
                            pointHover = new GplVector(hitResult.PointHit.X, hitResult.PointHit.Y, hitResult.PointHit.Z);

                            renderer.Hover(pointHover);
                        }
                    }

                    break;

                case InteractionMode.EdgeSelection:
                    handled = TryGetVertexes(hitResult, hitResult.MeshHit, out var edgePoint1, out var edgePoint2, out var edgePoint3);
                    if (handled)
                    {
                        // Here only an edge counts; a triangle belonging only to a surface leaves
                        // this hit unhandled, and the search tries the next hit.
                        handled = renderer.TryFindEdge(edgePoint1, edgePoint2, edgePoint3, out var edge);
                        if (handled)
                        {
                            if (ReferenceEquals(featureHoverRenderer, renderer) == false)
                            {
                                ClearHovering();
                            }

                            featureHoverRenderer = renderer;
                            edgeHover = edge;

                            renderer.Hover(edgeHover);
                        }
                    }

                    break;

                case InteractionMode.SurfaceSelection:
                    handled = TryGetVertexes(hitResult, hitResult.MeshHit, out var surfacePoint1, out var surfacePoint2, out var surfacePoint3);
                    if (handled)
                    {
                        // Here only a surface counts.
                        handled = renderer.TryFindSurface(surfacePoint1, surfacePoint2, surfacePoint3, out var surface);
                        if (handled)
                        {
                            if (ReferenceEquals(featureHoverRenderer, renderer) == false)
                            {
                                ClearHovering();
                            }

                            featureHoverRenderer = renderer;
                            surfaceHover = surface;

                            renderer.Hover(surfaceHover);
                        }
                    }

                    break;
            }

            return handled;
        }

        private void ClearHovering()
        {
            // Only the renderer's highlight and reference are reset. The surface, edge and point
            // fields keep their last values, and the selection handlers ignore them while the
            // renderer is null.
            if (featureHoverRenderer != null)
            {
                featureHoverRenderer.ClearHover();
                featureHoverRenderer = null;
            }
        }

        public void Dispose()
        {
            // When this changes the effective value, DataContextChanged runs: it detaches every
            // context handler, empties the toolbar, removes the mode bindings and takes all
            // objects off the scene.
            DataContext = null;

            // The camera helper is disposed here as well, which also covers the case where the
            // data context was already null and no change event fires.
            cameraBindingHelper?.Dispose();
            cameraBindingHelper = null;
        }
    }
}
