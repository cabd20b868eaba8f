/*
 * Shows the 3D scene of a VisualizerContext data context in a HelixToolkit viewport and turns
 * mouse and keyboard input into selection, camera and command actions. When the data context
 * changes, the control unhooks the old service's events, builds a VisualizerMeshGenerator over the
 * new scene, and rebuilds the camera binding, toolbar and interaction mode. It then refreshes the
 * scene and hooks the new events. The generator reports each renderer it creates or removes, and
 * the control puts each renderer's visual in a SortingVisual3D container keyed by the object's
 * Order, resizing the floor on every change. Viewport hit tests drive selection, double-click and
 * a delayed hover tooltip, while the toolbar and context menu are built from the service's
 * available commands, filtered by scope. RenderToFile strips manipulators, other objects, the
 * floor and the axes to save a square PNG of a single object.
 */
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering
{
    public partial class VisualizerControl : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Each selection command is bound twice: with Ctrl or Shift directly on the viewport, and
        /// as a plain left-click binding that InitializeInteractionMode adds only in the matching
        /// mode.
        /// </summary>
        private readonly PointSelectionCommand pointSelectionCommand;
        private readonly RectangleSelectionCommand rectangleSelectionCommand;
        /// <summary>
        /// Cleared and rebuilt at the start of every InitializeToolbar, so an entry lasts only
        /// until the next toolbar rebuild.
        /// </summary>
        private readonly Dictionary<VisualizerCommandBase, ContentControl> toolbarControlMap;
        /// <summary>
        /// One container per distinct Order value. Entries are added in OnRendererCreated and are
        /// not removed here, so a container stays in the viewport even after its last child is
        /// removed.
        /// </summary>
        private readonly Dictionary<int, SortingVisual3D> sortingVisual3DMap;
        /// <summary>
        /// Keyed by the command's ImageSource string. The cached Image is the first one handed out,
        /// and later callers get a new Image over its bitmap.
        /// </summary>
        private readonly Dictionary<string, System.Windows.Controls.Image> commandImages;

        /// <summary>
        /// Plain left-click bindings. InitializeInteractionMode removes all five and adds back at
        /// most one, so left drag does exactly what the current InteractionMode says.
        /// </summary>
        private readonly MouseBinding panInputBinding;
        private readonly MouseBinding zoomInputBinding;
        private readonly MouseBinding rotateInputBinding;
        private readonly MouseBinding pointSelectionInputBinding;
        private readonly MouseBinding areaSelectionInputBinding;

        /// <summary>
        /// Null whenever DataContext is not a VisualizerContext. Every handler reads the service
        /// through this field and returns early when it is null.
        /// </summary>
        private VisualizerContext? visualizerContext;
        private VisualizerMeshGenerator? visualizerMeshGenerator;

        private CameraBindingHelper? cameraBindingHelper;

        private System.Windows.Controls.ToolTip toolTip;
        private DispatcherTimer tooltipTimer;
        /// <summary>
        /// Set by Viewport_MouseMove and read when the tooltip timer fires, so the tooltip shows
        /// whatever was under the mouse at the last move.
        /// </summary>
        private VisualObjectRendererBase? hoverRenderer;

        /// <summary>
        /// Set on a right-button press made with a modifier held, and consumed by the next
        /// ContextMenuOpening to suppress that one menu.
        /// </summary>
        private bool isKnownShortcutPressed;

        public VisualizerControl()
        {
            // Must run first, because viewport, floor, toolbar and the axes used below are the
            // elements that InitializeComponent creates from the XAML.
            InitializeComponent();

            toolbarControlMap = new Dictionary<VisualizerCommandBase, ContentControl>();
            sortingVisual3DMap = new Dictionary<int, SortingVisual3D>();
            commandImages = new Dictionary<string, System.Windows.Controls.Image>();

            // Both commands work on the inner Viewport3D and call back with the visuals they
            // found, which OnPointSelection and OnRangeSelection turn into visual objects.
            pointSelectionCommand = new PointSelectionCommand(this.viewport.Viewport, OnPointSelection);
            rectangleSelectionCommand = new RectangleSelectionCommand(this.viewport.Viewport, OnRangeSelection);

            // These gestures work in every interaction mode: Ctrl+left click toggles one object in
            // the selection, and Shift+left click replaces the selection with a rectangle's
            // objects.
            this.viewport.InputBindings.Add(new MouseBinding(pointSelectionCommand, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Control)));
            this.viewport.InputBindings.Add(new MouseBinding(rectangleSelectionCommand, new MouseGesture(MouseAction.LeftClick, ModifierKeys.Shift)));

            panInputBinding = new MouseBinding(CameraController.PanCommand, new MouseGesture(MouseAction.LeftClick));
            zoomInputBinding = new MouseBinding(CameraController.ZoomCommand, new MouseGesture(MouseAction.LeftClick));
            rotateInputBinding = new MouseBinding(CameraController.RotateCommand, new MouseGesture(MouseAction.LeftClick));
            pointSelectionInputBinding = new MouseBinding(pointSelectionCommand, new MouseGesture(MouseAction.LeftClick));
            areaSelectionInputBinding = new MouseBinding(rectangleSelectionCommand, new MouseGesture(MouseAction.LeftClick));

            // Field-of-view changes get no gesture. Rotation stays available as Alt+right drag
            // whatever the mode, and Viewport_PreviewMouseDown lets modified right presses through
            // for this.
            viewport.ChangeFieldOfViewGesture = null;
            viewport.RotateGesture = new MouseGesture(MouseAction.RightClick, ModifierKeys.Alt);

            toolTip = new System.Windows.Controls.ToolTip();
            tooltipTimer = new DispatcherTimer();
            // The timer is restarted on every mouse move over an object, so the tooltip appears
            // only after the mouse rests on an object for 500 ms.
            tooltipTimer.Interval = TimeSpan.FromMilliseconds(500);
            tooltipTimer.Tick += TooltipTimer_Tick;

            this.DataContextChanged += VisualizerControl_DataContextChanged;
            this.viewport.MouseMove += Viewport_MouseMove;
            this.viewport.MouseDoubleClick += Viewport_MouseDoubleClick;
            this.viewport.PreviewMouseDown += Viewport_PreviewMouseDown;
            this.viewport.ContextMenuOpening += Viewport_ContextMenuOpening;
            this.viewport.PreviewKeyDown += Viewport_PreviewKeyDown;

            // No generator exists yet, so the floor gets its default 1500 by 1500 size at Z = 0.
            UpdateFloorLayout();
        }


        //==================================================================================
        // Property Change Detection
        //==================================================================================

        private void VisualizerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooks the previous service first so that it stops driving this control. The
            // handlers are attached again further down only when a new context is present.
            if (visualizerContext != null)
            {
                var visualizerService = visualizerContext.VisualizerService;

                visualizerService.PropertyChanged -= VisualizerService_PropertyChanged;
                visualizerService.AvailableCommandsUpdated -= VisualizerService_AvailableCommandsUpdated;
                visualizerService.Scene.PropertyChanged -= Scene_PropertyChanged;
                visualizerService.Scene.VisualAdded -= Scene_VisualAdded;
                visualizerService.Scene.VisualRemoved -= Scene_VisualRemoved;
                visualizerService.CommandExecuted -= VisualizerService_CommandExecuted;
            }

            visualizerContext = DataContext as VisualizerContext;

            if (visualizerContext != null)
            {
                // Clears the visuals of the previous generator before it is replaced, so objects
                // from the old scene do not stay in the viewport.
                visualizerMeshGenerator?.RemoveAllFromScene();
                visualizerMeshGenerator = new VisualizerMeshGenerator(
                    visualizerContext.LogService,
                    visualizerContext.VisualizerService.Scene,
                    visualizerContext.WavefrontFileManager);
                // These callbacks are how generated renderers reach the viewport. Without them,
                // objects would be built but never shown, and the floor would not follow the scene
                // bounds.
                visualizerMeshGenerator.OnRendererCreated = OnRendererCreated;
                visualizerMeshGenerator.OnRendererRemoved = OnRendererRemoved;
                visualizerMeshGenerator.OnSceneBoundsChanged = OnSceneBoundsChanged;
            }

            // The view is brought up to date before the handlers are attached. With a null
            // context, each of these calls clears its part (camera helper, toolbar items, mode
            // bindings) and returns early.
            InitializeCamera();
            InitializeToolbar();
            InitializeInteractionMode();
            UpdateScene();

            if (visualizerContext != null)
            {
                var visualizerService = visualizerContext.VisualizerService;

                visualizerService.PropertyChanged += VisualizerService_PropertyChanged;
                visualizerService.AvailableCommandsUpdated += VisualizerService_AvailableCommandsUpdated;
                visualizerService.Scene.PropertyChanged += Scene_PropertyChanged;
                visualizerService.Scene.VisualAdded += Scene_VisualAdded;
                visualizerService.Scene.VisualRemoved += Scene_VisualRemoved;
                visualizerService.CommandExecuted += VisualizerService_CommandExecuted;
            }
            else
            {
                // Without a context, only the visuals are removed. The field keeps the old
                // generator, and it is cleared again if a later context arrives.
                visualizerMeshGenerator?.RemoveAllFromScene();
            }
        }


        //==================================================================================
        // Scene Initialization
        //==================================================================================

        private void InitializeCamera()
        {
            // Disposed on every context change, so at most one helper ties a service's camera to
            // this viewport.
            cameraBindingHelper?.Dispose();
            cameraBindingHelper = null;

            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            cameraBindingHelper = new CameraBindingHelper(visualizerService, this.viewport);

            // Zooms to the scene only the first time this service's camera is shown. The flag
            // lives on the service's camera, so returning to a context keeps its earlier view.
            if (!visualizerService.Camera.Initialized)
            {
                this.viewport.ZoomExtents();
                visualizerService.Camera.Initialized = true;
            }
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch, disposing the old item controls that implement
        /// IDisposable, then adds one control per command whose Scope includes Toolbar, in
        /// AvailableCommands order.
        /// </summary>
        private void InitializeToolbar()
        {
            foreach (ContentControl control in this.toolbarControlMap.Values)
            {
                (control as IDisposable)?.Dispose();
            }

            this.toolbarControlMap.Clear();

            this.toolbar.Items.Clear();

            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            // Scope is tested as a flag, so a command can also belong to the context menu. For
            // example, Toolbar|ContextMenu passes both filters.
            var commands = visualizerService.AvailableCommands.Where(c => (c.Scope & VisualizerCommandScope.Toolbar) == VisualizerCommandScope.Toolbar).ToArray();

            foreach (var command in commands)
            {
                // Null when the found resource is not a DataTemplate. That command is then skipped
                // and the other commands are still added.
                object? control = GetCommandVisualControl(command);

                if (control != null)
                {
                    this.toolbar.Items.Add(control);
                }
            }
        }

        /// <summary>
        /// Separators are created fresh on each call and never cached. Other commands get a
        /// ContentControl that shows the command through the DataTemplate named by
        /// ControlTemplateName.
        /// </summary>
        private object? GetCommandVisualControl(VisualizerCommandBase command)
        {
            // Handle Special Case: Separator Command
            if (command is SeparatorCommand separatorCommand)
            {
                return new System.Windows.Controls.Separator()
                {
                    Margin = separatorCommand.Margin
                };
            }

            ContentControl? contentControl = null;

            if (toolbarControlMap.ContainsKey(command))
            {
                contentControl = toolbarControlMap[command];
            }
            else
            {
                string templateName = command.ControlTemplateName;

                // FindResource searches this control and its ancestors and throws when the key is
                // missing. A resource of another type yields no control.
                if (this.FindResource(templateName) is DataTemplate dataTemplate)
                {
                    contentControl = new ContentControl();
                    contentControl.Content = command;
                    contentControl.ContentTemplate = dataTemplate;

                    toolbarControlMap.Add(command, contentControl);
                }
            }

            return contentControl;
        }

        /// <summary>
        /// Returns a 16 by 16 icon for context menu items, or null when the command has no
        /// ImageSource. Each bitmap is loaded once per source string.
        /// </summary>
        private System.Windows.Controls.Image? GetCommandImage(VisualizerCommandBase command)
        {
            if (string.IsNullOrEmpty(command.ImageSource))
            {
                return null;
            }

            // Images are cached by source string; a later call gets a new Image over the cached
            // bitmap, because an element can be the icon of only one menu item.
            if (commandImages.ContainsKey(command.ImageSource))
            {
                return new System.Windows.Controls.Image() { Source = commandImages[command.ImageSource].Source, Width = 16, Height = 16 };
            }

            // RelativeOrAbsolute accepts both pack or file URIs and relative paths as given by the
            // command.
            BitmapImage bitmapImage = new BitmapImage(new Uri(command.ImageSource, UriKind.RelativeOrAbsolute));

            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = bitmapImage;
            image.Width = 16;
            image.Height = 16;

            // The first Image is both cached and returned, so it becomes the first menu item's
            // icon, and later requests copy only its Source.
            commandImages.Add(command.ImageSource, image);

            return image;
        }

        /// <summary>
        /// Maps the service's InteractionMode onto exactly one plain left-click binding in the
        /// camera controller, and sets the matching cursor.
        /// </summary>
        private void InitializeInteractionMode()
        {
            // The camera controller can be null, for example before the viewport's template has
            // been applied. The mode is set again on the next context or InteractionMode change.
            if (this.viewport.CameraController == null)
            {
                return;
            }

            // All five are removed before one is added, so switching from Pan to Zoom never leaves
            // two left-click bindings active. Removing a binding that is absent does nothing.
            this.viewport.CameraController.InputBindings.Remove(panInputBinding);
            this.viewport.CameraController.InputBindings.Remove(zoomInputBinding);
            this.viewport.CameraController.InputBindings.Remove(rotateInputBinding);
            this.viewport.CameraController.InputBindings.Remove(pointSelectionInputBinding);
            this.viewport.CameraController.InputBindings.Remove(areaSelectionInputBinding);

            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            // For example, Rotate shows the rotate cursor and makes a plain left drag rotate the
            // camera. Any mode not listed gets the default cursor and no left-click binding.
            switch (visualizerService.InteractionMode)
            {
                case InteractionMode.Pan:
                    this.viewport.Cursor = this.viewport.PanCursor;
                    this.viewport.CameraController.InputBindings.Add(panInputBinding);
                    break;

                case InteractionMode.Zoom:
                    this.viewport.Cursor = this.viewport.ZoomCursor;
                    this.viewport.CameraController.InputBindings.Add(zoomInputBinding);
                    break;

                case InteractionMode.Rotate:
                    this.viewport.Cursor = this.viewport.RotateCursor;
                    this.viewport.CameraController.InputBindings.Add(rotateInputBinding);
                    break;

                case InteractionMode.PointSelection:
                    this.viewport.Cursor = null;
                    this.viewport.CameraController.InputBindings.Add(pointSelectionInputBinding);
                    break;

                case InteractionMode.AreaSelection:
                    this.viewport.Cursor = null;
                    this.viewport.CameraController.InputBindings.Add(areaSelectionInputBinding);
                    break;

                default:
                    this.viewport.Cursor = null;
                    break;
            }
        }

        /// <summary>
        /// Asks the generator to rebuild the scene, then applies ShowFloor. The floor size is
        /// updated through the generator callbacks rather than here.
        /// </summary>
        private void UpdateScene()
        {
            VisualizerMeshGenerator? generator = visualizerMeshGenerator;

            if (generator == null)
            {
                return;
            }

            generator.RefreshScene();
            UpdateFloorDisplay();
        }


        //==================================================================================
        // Scene Control
        //==================================================================================

        private void UpdateFloorDisplay()
        {
            // Defaults to showing the floor when there is no context, service or scene.
            bool show = (this.visualizerContext?.VisualizerService?.Scene?.ShowFloor) ?? true;
            this.floor.Visible = show;
        }

        private void AddToScene(VisualObjectBase visualObject)
        {
            visualizerMeshGenerator?.AddToScene(visualObject);
        }

        private void RemoveFromScene(VisualObjectBase visualObject)
        {
            visualizerMeshGenerator?.RemoveFromScene(visualObject);
        }

        /// <summary>
        /// Adds a new renderer's visual to the SortingVisual3D for its object's Order and creates
        /// that container on first use. The containers sit in the viewport in the order they were
        /// first created, not sorted by Order.
        /// </summary>
        private void OnRendererCreated(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null)
            {
                return;
            }

            SortingVisual3D visual;

            // For example, objects with Order 2, 5 and 2 produce two containers, and the second
            // Order 2 renderer joins the first one's container.
            if (!sortingVisual3DMap.ContainsKey(visualObject.Order))
            {
                visual = new SortingVisual3D();

                sortingVisual3DMap.Add(visualObject.Order, visual);
                viewport.Children.Add(visual);
            }
            else
            {
                visual = sortingVisual3DMap[visualObject.Order];
            }

            visual.Children.Add(renderer.Visual);

            // Every added renderer can change the scene bounds, so the floor is resized right
            // away.
            UpdateFloorLayout();
        }

        private void OnRendererRemoved(VisualObjectBase visualObject, VisualObjectRendererBase renderer)
        {
            if (renderer == null)
            {
                return;
            }

            // Looks up the container by the object's current Order, so the visual is only removed
            // if it sits under that key.
            if (sortingVisual3DMap.ContainsKey(visualObject.Order))
            {
                sortingVisual3DMap[visualObject.Order].Children.Remove(renderer.Visual);
            }

            // The control disposes the renderer after detaching its visual, so the generator's
            // callback hands over ownership here.
            renderer.Dispose();

            UpdateFloorLayout();
        }

        private void OnSceneBoundsChanged()
        {
            UpdateFloorLayout();
        }

        /// <summary>
        /// Sizes the floor as a square from the scene bounds, rounded to 250 units, at least 1500,
        /// and moves it down to the lowest scene Z when that is below zero.
        /// </summary>
        private void UpdateFloorLayout()
        {
            double baseFloorLength = 1500;

            double floorZ = 0.0;

            VisualizerMeshGenerator? generator = visualizerMeshGenerator;

            if (generator != null)
            {
                Rect3D bounds = generator.CalculateBounds();

                if (!bounds.IsEmpty)
                {
                    // Takes the largest absolute far edge (X + SizeX or Y + SizeY) and the largest
                    // absolute near edge (X or Y). The larger of the two sets the floor's
                    // half-length.
                    double lengthX = Math.Max(
                        Math.Abs(bounds.X + bounds.SizeX),
                        Math.Abs(bounds.Y + bounds.SizeY));

                    double lengthY = Math.Max(
                        Math.Abs(bounds.X),
                        Math.Abs(bounds.Y));

                    baseFloorLength = Math.Max(Math.Abs(lengthX), Math.Abs(lengthY));
                    // For example, bounds X = -200, SizeX = 900, Y = -100, SizeY = 400 give 700
                    // and 200, and 700/250 = 2.8 rounds up to 3, giving 2 * 750 = 1500. A reach of
                    // 1100 gives 2 * 1250 = 2500.
                    baseFloorLength = 2 * Math.Ceiling(baseFloorLength / 250) * 250;

                    if (baseFloorLength < 1500)
                    {
                        baseFloorLength = 1500;
                    }

                    // The floor is only ever lowered. A scene starting at Z = -40 puts the floor
                    // at -40, and a scene above zero leaves it at 0.
                    if (floorZ > bounds.Z)
                    {
                        floorZ = bounds.Z;
                    }
                }
            }

            floor.Width = baseFloorLength;
            floor.Length = baseFloorLength;

            // Only a Z translation is applied, so the floor stays at the X/Y origin however the
            // scene is placed.
            GplTransform transform = new GplTransform(0, 0, floorZ);
            floor.Transform = Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.VisualizerUtils.CreateTransformGroup(transform);
        }


        //==================================================================================
        // Event Handling
        //==================================================================================

        private void OnPointSelection(object sender, VisualsSelectedEventArgs e)
        {
            // The list has at most one entry. An empty list still goes to OnSelection, and
            // toggling nothing leaves the selection unchanged.
            List<VisualObjectBase> selectedItems = new List<VisualObjectBase>();

            Visual3D[] selectableVisuals = GetSelectableVisuals(e);
            VisualObjectBase[] selectableVisualObjects = GetSelectableVisualObjects(selectableVisuals);

            if (selectableVisualObjects.Any())
            {
                // Only the first selectable object in the order the command reported is toggled,
                // even when several objects lie under the click.
                selectedItems.Add(selectableVisualObjects.First());
            }

            OnSelection(selectedItems, true);
        }

        private void OnRangeSelection(object sender, VisualsSelectedEventArgs e)
        {
            Visual3D[] selectableVisuals = GetSelectableVisuals(e);
            VisualObjectBase[] selectableVisualObjects = GetSelectableVisualObjects(selectableVisuals);

            // Range selection replaces the whole selection, so an empty rectangle clears it.
            OnSelection(selectableVisualObjects, false);
        }

        private Visual3D[] GetSelectableVisuals(VisualsSelectedEventArgs e)
        {
            // Manipulator handles are skipped by exact type match, so a type derived from these
            // two would still pass.
            Type[] unSelectableVisuals = new Type[]
            {
                typeof(TranslateManipulator),
                typeof(RotateManipulator),
            };

            return e.SelectedVisuals.Where(v => !unSelectableVisuals.Contains(v.GetType())).ToArray();
        }

        /// <summary>
        /// With toggle, each clicked item flips its own membership in the current selection.
        /// Without toggle, the items become the whole selection.
        /// </summary>
        private void OnSelection(IEnumerable<VisualObjectBase> selectedItems, bool toggle)
        {
            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            if (toggle)
            {
                // Works on a copy of the current selection. For example, with {A, B} selected,
                // clicking B gives {A} and clicking C gives {A, B, C}.
                List<VisualObjectBase> toBeSelected = visualizerService.Scene.SelectedVisualObjects.ToList();

                foreach (VisualObjectBase item in selectedItems)
                {
                    if (toBeSelected.Contains(item))
                    {
                        toBeSelected.Remove(item);
                    }
                    else
                    {
                        toBeSelected.Add(item);
                    }
                }

                visualizerService.Select(toBeSelected);
            }
            else
            {
                visualizerService.Select(selectedItems);
            }
        }

        /// <summary>
        /// Maps hit visuals back to their visual objects through the generator. It keeps only
        /// objects whose renderer IsSelectable and which CanSelect.
        /// </summary>
        private VisualObjectBase[] GetSelectableVisualObjects(IEnumerable<Visual3D> visuals)
        {
            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;
            VisualizerMeshGenerator? generator = visualizerMeshGenerator;

            if (visualizerService == null || generator == null)
            {
                // Without a service or generator, no visual can be mapped, so nothing is
                // selectable.
                return new VisualObjectBase[0];
            }

            List<VisualObjectBase> visualObjects = new List<VisualObjectBase>();

            foreach (Visual3D visual in visuals)
            {
                VisualObjectRendererBase? renderer = generator.GetRendererForVisual(visual);

                if (renderer != null && renderer.IsSelectable)
                {
                    visualObjects.Add(renderer.VisualObject);
                }
            }

            // Distinct collapses several hit visuals that belong to one object, so a multi-part
            // object is selected once.
            return visualObjects.Distinct().Where(i => i.CanSelect).ToArray();
        }

        private void VisualizerService_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the InteractionMode property matters here, and other property changes are
            // ignored.
            if (e.PropertyName == "InteractionMode")
            {
                InitializeInteractionMode();
            }
        }

        private void VisualizerService_AvailableCommandsUpdated(object? sender, EventArgs e)
        {
            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            try
            {
                // The handler unsubscribes during the rebuild, so an update raised while the
                // toolbar is rebuilt does not re-enter it. The finally block subscribes again even
                // if the rebuild throws.
                visualizerService.AvailableCommandsUpdated -= VisualizerService_AvailableCommandsUpdated;

                InitializeToolbar();
            }
            finally
            {
                visualizerService.AvailableCommandsUpdated += VisualizerService_AvailableCommandsUpdated;
            }
        }

        private void Scene_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any scene property change re-reads ShowFloor, which is cheap because it only sets
            // Visible.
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

        private void VisualizerService_CommandExecuted(object? sender, EventArgs e)
        {
            // The executed command is the sender. An exact type match means only
            // ResetCameraCommand itself, not a derived type, zooms the view to fit.
            if (sender.GetType() == typeof(ResetCameraCommand))
            {
                this.viewport.ZoomExtents();
            }
        }

        private void Viewport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The first hit whose object CanSelect receives the double click, and the method stops
            // there. Objects that cannot be selected are passed over, so an object behind them can
            // get it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point mousePosition = e.GetPosition(viewport);
                RayMeshGeometry3DHitTestResult[] hitResults = this.HitTest(mousePosition);

                foreach (var result in hitResults)
                {
                    Visual3D? visual = result.VisualHit;

                    if (visual != null)
                    {
                        VisualObjectBase? visualObject = visualizerMeshGenerator?.GetRendererForVisual(visual)?.VisualObject;

                        if (visualObject != null)
                        {
                            if (visualObject.CanSelect)
                            {
                                visualObject.OnMouseDoubleClick();
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void Viewport_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reset on every press so a flag from an earlier press never suppresses a later
            // context menu.
            this.isKnownShortcutPressed = false;

            if (e.RightButton == MouseButtonState.Pressed)
            {
                // A right press with Ctrl, Alt or Shift counts as a camera gesture, such as
                // Alt+right rotate, and is let through. A plain right press is marked handled
                // before the viewport's own handlers see it.
                this.isKnownShortcutPressed =
                    Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl) ||
                    Keyboard.IsKeyDown(Key.LeftAlt) ||
                    Keyboard.IsKeyDown(Key.RightAlt) ||
                    Keyboard.IsKeyDown(Key.LeftShift) ||
                    Keyboard.IsKeyDown(Key.RightShift);

                e.Handled = !isKnownShortcutPressed;
            }
        }

        private void Viewport_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Point mousePosition = e.GetPosition(viewport);
            // Hit tests on every mouse move and restarts the tooltip delay when an object is under
            // the mouse.
            RayMeshGeometry3DHitTestResult[] hitResults = this.HitTest(mousePosition);

            bool foundValidHover = false;

            foreach (var result in hitResults)
            {
                System.Windows.Media.Media3D.Visual3D visual = result.VisualHit;

                if (visual != null)
                {
                    VisualizerMeshGenerator? generator = visualizerMeshGenerator;
                    // Overwritten for each hit tested. If no hit maps to an object, the field is
                    // left as null or as the last lookup's result.
                    hoverRenderer = generator?.GetRendererForVisual(visual);

                    if (hoverRenderer?.VisualObject != null)
                    {
                        // Stop then Start restarts the full 500 ms interval, so moving across an
                        // object keeps putting off the tooltip.
                        tooltipTimer.Stop();
                        tooltipTimer.Start();

                        foundValidHover = true;
                        break;
                    }
                }

                if (foundValidHover)
                {
                    break;
                }
            }

            // Moving off every object cancels a pending tooltip and closes an open one.
            if (!foundValidHover)
            {
                tooltipTimer.Stop();
                this.toolTip.IsOpen = false;
            }
        }

        private void Viewport_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Consumes the flag from Viewport_PreviewMouseDown, so the menu is suppressed once for
            // a right-click made with a modifier.
            if (isKnownShortcutPressed)
            {
                isKnownShortcutPressed = false;
                e.Handled = true;
                return;
            }

            // The menu is rebuilt on every opening, so it always reflects the current
            // AvailableCommands.
            this.viewportContextMenu.Items.Clear();

            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                // Setting Handled cancels the opening, so no empty menu is shown when there is no
                // service or no context-menu command.
                e.Handled = true;
                return;
            }

            var commands = visualizerService.AvailableCommands
                .Where(c => (c.Scope & VisualizerCommandScope.ContextMenu) == VisualizerCommandScope.ContextMenu).ToArray();

            if (commands.Length == 0)
            {
                e.Handled = true;
                return;
            }

            // Create Categories

            MenuItem[] categories = commands
                .Where(s => !string.IsNullOrEmpty(s.Category))
                .Select(s => s.Category)
                .Distinct()
                .OrderBy(s => s)
                .Select(s => new MenuItem() { Header = s }).ToArray();

            // Category submenus come first, in alphabetical order, and commands without a category
            // follow them at the top level.
            foreach (MenuItem menuItem in categories)
            {
                viewportContextMenu.Items.Add(menuItem);
            }

            // Create Commands

            foreach (VisualizerCommandBase command in commands)
            {
                MenuItem contextMenuItem = new MenuItem();
                contextMenuItem.Header = command.ShortName;
                contextMenuItem.Command = command.CommandHandle;
                // GetCommandImage hands out a fresh Image for repeated sources, since one element
                // cannot be the icon of two items.
                contextMenuItem.Icon = GetCommandImage(command);

                if (command.GestureKey != Key.None)
                {
                    // For example, GestureKey D3 with Control|Shift shows as "Ctrl+Shift+3" next
                    // to the item.
                    contextMenuItem.InputGestureText = this.ConvertKeyToInputGestureText(command.GestureKey, command.GestureModifier);
                }

                // Matches on the header text. For example, Hide (View), Delete (no category) and
                // Show (View) give a menu of View holding Hide and Show, followed by Delete.
                MenuItem? categoryItem = categories.FirstOrDefault(mi => mi.Header?.ToString() == command.Category);

                if (categoryItem != null)
                {
                    categoryItem.Items.Add(contextMenuItem);
                }
                else
                {
                    viewportContextMenu.Items.Add(contextMenuItem);
                }
            }
        }

        private void Viewport_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            IVisualizerService? visualizerService = visualizerContext?.VisualizerService;

            if (visualizerService == null)
            {
                return;
            }

            // Checks all Commands, not only the available ones. The modifiers must match exactly,
            // so Ctrl+Shift+X does not run a Ctrl+X command.
            foreach (var command in visualizerService.Commands)
            {
                if (command.GestureKey != Key.None && command.GestureKey == e.Key && command.GestureModifier == Keyboard.Modifiers)
                {
                    // Every matching command runs. The event is not marked handled, so the key
                    // still reaches the viewport.
                    command.Execute();
                }
            }
        }

        private void TooltipTimer_Tick(object? sender, EventArgs e)
        {
            // Stopped first so the tooltip fires once per rest rather than every 500 ms.
            tooltipTimer.Stop();

            string? description = hoverRenderer?.VisualObject?.Description;

            // An empty or missing description leaves the tooltip as it is, so nothing opens.
            if (!string.IsNullOrEmpty(description))
            {
                this.toolTip.Content = description;
                this.toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                this.toolTip.IsOpen = true;
            }
        }


        //==================================================================================
        // Rendering
        //==================================================================================

        public void RenderToFile(VisualObjectBase visualObjectBase, string fileName, System.Windows.Media.Color backgroundColor)
        {
            // The manipulators and all other objects are detached and the floor and axes hidden,
            // so the image shows only the given object. The finally block puts everything back
            // even if the export throws.
            var manipulatorsToAdd = RemoveAllManipulators();
            var objectsToAdd = RemoveObjects(visualObjectBase);

            this.floor.Visible = false;
            this.originXAxis.Visible = false;
            this.originYAxis.Visible = false;
            this.originZAxis.Visible = false;
            
            try
            {
                ExportToFile(fileName, backgroundColor);
            }
            finally
            {
                AddManipulators(manipulatorsToAdd);
                AddObjects(objectsToAdd);

                this.floor.Visible = true;
                this.originXAxis.Visible = true;
                this.originYAxis.Visible = true;
                this.originZAxis.Visible = true;
            }
        }

        private void ExportToFile(string fileName, System.Windows.Media.Color backgroundColor)
        {
            SolidColorBrush backgroundBrush = new SolidColorBrush(backgroundColor);

            Viewport3D viewport3D = this.viewport.Viewport;

            // The size is truncated to whole pixels from the viewport's current layout size.
            int width = (int)this.viewport.ActualWidth;
            int height = (int)this.viewport.ActualHeight;

            int scale = 5; // Set your desired scaling factor

            // For example, an 800 by 600 viewport renders at 4000 by 3000. The square is then 3000
            // with xOffset 500 and yOffset 0, which keeps the centered region.
            int bitmapWidth = width * scale;
            int bitmapHeight = height * scale;

            BitmapSource? bitmapSource = Viewport3DHelper.RenderBitmap(viewport3D, bitmapWidth, bitmapHeight, backgroundBrush);

            // The code below crops the image to get a 1:1 aspect ratio
            int squareSize = Math.Min(bitmapWidth, bitmapHeight);
            int xOffset = (bitmapWidth - squareSize) / 2;
            int yOffset = (bitmapHeight - squareSize) / 2;

            System.Windows.Int32Rect rect = new System.Windows.Int32Rect(xOffset, yOffset, squareSize, squareSize);
            CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapSource, rect);

            // FileMode.Create overwrites an existing file of that name.
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));
                encoder.Save(fileStream);
            }
        }

        /// <summary>
        /// Detaches every manipulator under the viewport's top-level children and returns them
        /// grouped by parent for AddManipulators.
        /// </summary>
        private Dictionary<ModelVisual3D, List<Visual3D>> RemoveAllManipulators()
        {
            Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToRemove = new Dictionary<ModelVisual3D, List<Visual3D>>();

            // Manipulators are collected first and removed afterwards, because removing children
            // while enumerating them would invalidate the enumeration.
            foreach (Visual3D child in viewport.Children)
            {
                this.FindManipulators(child, manipulatorsToRemove);
            }

            foreach (KeyValuePair<ModelVisual3D, List<Visual3D>> kvp in manipulatorsToRemove)
            {
                ModelVisual3D parent = kvp.Key;

                foreach (Visual3D visual in kvp.Value)
                {
                    parent.Children.Remove(visual);
                }
            }

            // Keeping each parent lets AddManipulators put every manipulator back under the same
            // parent. They are appended at the end of its children, not at their earlier index.
            return manipulatorsToRemove;
        }

        private void AddManipulators(Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToAdd)
        {
            foreach (KeyValuePair<ModelVisual3D, List<Visual3D>> kvp in manipulatorsToAdd)
            {
                ModelVisual3D parent = kvp.Key;

                foreach (Visual3D visual in kvp.Value)
                {
                    parent.Children.Add(visual);
                }
            }
        }

        private Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> RemoveObjects(VisualObjectBase visualObjectBase)
        {
            // Every displayed object except the given one is detached, compared by reference, so
            // an equal but different instance is still hidden.
            VisualObjectBase[] others = this.visualizerMeshGenerator.DisplayedObjects.Where(obj => !ReferenceEquals(obj, visualObjectBase)).ToArray();

            Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> objectsToRemove = new Dictionary<SortingVisual3D, List<VisualObjectRendererBase>>();

            foreach (VisualObjectBase renderObject in others)
            {
                VisualObjectRendererBase? renderer = visualizerMeshGenerator.GetRendererForVisualObject(renderObject);

                // Only objects with a renderer and a container for their Order are detached and
                // recorded. AddObjects restores exactly these.
                if (renderer != null && sortingVisual3DMap.ContainsKey(renderObject.Order))
                {
                    SortingVisual3D parent = sortingVisual3DMap[renderObject.Order];
                    parent.Children.Remove(renderer.Visual);

                    if (!objectsToRemove.ContainsKey(parent))
                    {
                        objectsToRemove.Add(parent, new List<VisualObjectRendererBase>());
                    }

                    objectsToRemove[parent].Add(renderer);
                }
            }

            return objectsToRemove;
        }

        /// <summary>
        /// Reattaches the recorded renderer visuals to their containers. They are appended at the
        /// end of each container's children.
        /// </summary>
        private void AddObjects(Dictionary<SortingVisual3D, List<VisualObjectRendererBase>> objectsToAdd)
        {
            foreach (KeyValuePair<SortingVisual3D, List<VisualObjectRendererBase>> kvp in objectsToAdd)
            {
                SortingVisual3D parent = kvp.Key;

                foreach (VisualObjectRendererBase visualObject in kvp.Value)
                {
                    parent.Children.Add(visualObject.Visual);
                }
            }
        }

        /// <summary>
        /// Descends only through ModelVisual3D children. The search continues inside a found
        /// manipulator too, so nested manipulators are collected under their own parent.
        /// </summary>
        private void FindManipulators(System.Windows.Media.Media3D.Visual3D parent, Dictionary<ModelVisual3D, List<Visual3D>> manipulatorsToRemove)
        {
            if (parent is ModelVisual3D modelVisual)
            {
                foreach (Visual3D child in modelVisual.Children)
                {
                    if (child is Manipulator)
                    {
                        if (!manipulatorsToRemove.ContainsKey(modelVisual))
                        {
                            manipulatorsToRemove.Add(modelVisual, new List<Visual3D>());
                        }

                        manipulatorsToRemove[modelVisual].Add(child);
                    }

                    FindManipulators(child, manipulatorsToRemove);
                }
            }
        }

        /// <summary>
        /// Perform a hit test and return all objects at the mouse position
        /// </summary>
        /// <param name="mousePosition">The position of the mouse</param>
        /// <returns>A array of HitResults containing the 3D position of the mouse and the object under it</returns>
        private RayMeshGeometry3DHitTestResult[] HitTest(System.Windows.Point mousePosition)
        {
            List<RayMeshGeometry3DHitTestResult> hitResults = new List<RayMeshGeometry3DHitTestResult>();

            // The callback returns Continue, so every ray-mesh hit along the ray is collected, not
            // just the first.
            VisualTreeHelper.HitTest(this.viewport.Viewport, null,
                result =>
                {
                    if (result is RayMeshGeometry3DHitTestResult rayResult)
                    {
                        bool isVisible = false;

                        // The type cases run in this order because MeshElement3D derives from
                        // ModelVisual3D. A hit of any other visual type is dropped as not visible.
                        switch (rayResult.VisualHit)
                        {
                            case UIElement3D uiElement:
                                isVisible = uiElement.Visibility == Visibility.Visible;
                                break;
                            
                            case MeshElement3D meshElement:
                                isVisible = meshElement.Visible;
                                break;

                            case ModelVisual3D _:
                                isVisible = true;
                                break;
                        }

                        if (isVisible)
                        {
                            hitResults.Add(rayResult);
                        }
                    }

                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(mousePosition));

            return hitResults.ToArray();
        }

        /// <summary>
        /// Builds menu gesture text with modifiers in a fixed order (Ctrl, Shift, Alt, Win), each
        /// followed by "+", and then the key.
        /// </summary>
        private string ConvertKeyToInputGestureText(Key key, ModifierKeys modifiers)
        {
            string inputGestureText = string.Empty;

            // Append modifiers
            if (modifiers.HasFlag(ModifierKeys.Control))
            {
                inputGestureText += "Ctrl+";
            }

            if (modifiers.HasFlag(ModifierKeys.Shift))
            {
                inputGestureText += "Shift+";
            }

            if (modifiers.HasFlag(ModifierKeys.Alt))
            {
                inputGestureText += "Alt+";
            }

            if (modifiers.HasFlag(ModifierKeys.Windows))
            {
                inputGestureText += "Win+";
            }

            // Digit keys are named D0 to D9. The leading "D" is dropped, so D7 shows as "7", and
            // other keys use their enum name, such as Delete.
            if (key >= Key.D0 && key <= Key.D9)
            {
                string keyText = key.ToString();

                if (keyText.Length > 1)
                {
                    keyText = keyText.Substring(1);
                }

                inputGestureText += keyText;
            }
            else
            {
                inputGestureText += key.ToString();
            }

            return inputGestureText;
        }


        //==================================================================================
        // Reset
        //==================================================================================

        public void Dispose()
        {
            // Clearing DataContext runs VisualizerControl_DataContextChanged when the value
            // changes. That unhooks the service events and removes the generated visuals before
            // the camera helper is disposed.
            this.DataContext = null;
            cameraBindingHelper?.Dispose();
            cameraBindingHelper = null;
        }
    }
}
