/*
 * Lets the user move the simulated robot in the visualizer by dragging a handle: translating the
 * tool in world axes, moving the whole tool pose, or driving one joint. InitializeDragModes builds
 * three lists that share one index (mode labels, joint numbers and handle objects), and
 * currentDragMode picks an entry from each. While dragging is on, AddTargetObject places the
 * matching handle at the robot's current pose and listens for changes to its Location. Each change
 * runs the matching *_AlignRobotToTarget method, which computes and writes a new RobotPosition.
 * While dragging is off or unavailable, a small indicator at the current tool pose is shown
 * instead, and descriptor, reposition and connection events rebuild or refresh these visuals.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Commands
{
    public class DragRobotCommand : VisualizerToggleCommandBase
    {
        #region Public Properties

        public override string ControlTemplateName => "Template_DragRobotCommand";

        /// <summary>
        /// Index 0 is the world mode and index 1 the tool mode, followed by one entry per joint
        /// that has a visual; the positions match selectionToJointMap and targetObjects.
        /// </summary>
        public ExtendedObservableCollection<string> DragModes { get; private set; }

        public string SelectedDragMode
        {
            get => selectedDragMode;
            set
            {
                // While dragging is on, the old handle has to be removed before currentDragMode
                // changes, because RemoveTargetObject finds the handle through currentDragMode;
                // otherwise the old handle would stay in the scene and keep driving the robot. A
                // label not in DragModes gives IndexOf -1, which AddTargetObject treats as no
                // handle.
                if (UpdateValue(value, ref selectedDragMode))
                {
                    bool shouldAddTarget = ToggleState;

                    if (shouldAddTarget)
                    {
                        RemoveTargetObject();
                    }

                    currentDragMode = DragModes.IndexOf(SelectedDragMode);

                    if (shouldAddTarget)
                    {
                        AddTargetObject();
                    }
                }
            }
        }

        public DragRobotCurrentToolIndicator DragRobotCurrentToolIndicator
        {
            get => dragRobotCurrentToolIndicator;
            set
            {
                // The old indicator is taken out of the scene before a new one is built,
                // positioned and added for the new setting.
                if (UpdateValue(value, ref dragRobotCurrentToolIndicator))
                {
                    RemoveCurrentToolPositionVisual();
                    InitializeCurrentToolPositionVisual();
                }
            }
        }

        #endregion

        #region Private Fields

        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager;
        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// Joint number for each drag mode index, with -1 for the world and tool entries; for
        /// example, [-1, -1, 0, 1, 2] for a robot with three joint visuals.
        /// </summary>
        private readonly List<int> selectionToJointMap;
        /// <summary>
        /// Handle object for each drag mode index; a joint whose motor type is neither Linear nor
        /// Rotary gets a null entry so the indices stay aligned.
        /// </summary>
        private readonly List<VisualObjectBase> targetObjects;

        private string selectedDragMode;
        private JointMotorType selectedJointMotorType;
        /// <summary>
        /// Pose captured when the handle is placed. World mode reuses its yaw, pitch and roll while
        /// dragging, and joint mode measures linear travel against it.
        /// </summary>
        private GplTransform dragStartRobotLocation;
        /// <summary>
        /// Joint value at the start of a joint drag; the dragged offset or rotation is added to
        /// this value.
        /// </summary>
        private double jointStartPosition;
        private double lastRotationPosition;
        /// <summary>
        /// Rotation tracking for rotary joints: lastRotationPosition holds the handle roll seen at
        /// the previous update, and cumulativeRotation holds the summed change since the drag
        /// started, so the joint can turn past a full wrap without jumping.
        /// </summary>
        private double cumulativeRotation;
        private VisualObjectBase currentToolPositionVisual;
        private DragRobotCurrentToolIndicator dragRobotCurrentToolIndicator;
        /// <summary>
        /// Index into DragModes, selectionToJointMap and targetObjects; -1 means no mode is
        /// selected and no handle is added.
        /// </summary>
        private int currentDragMode;

        #endregion

        #region Constructor

        /// <summary>
        /// The event subscriptions made here are undone in Dispose.
        /// </summary>
        public DragRobotCommand(ILogService logService, ILanguageService languageService, IKinematicService kinematicService, IVisualizerContext visualizerContext, IRobotDescriptorContext robotDescriptorContext, IDefaultRobotVisualizerStateManager defaultRobotVisualizerManager, ConnectionManager connectionManager)
             : base(logService, languageService, visualizerContext)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.defaultRobotVisualizerManager = defaultRobotVisualizerManager;
            this.connectionManager = connectionManager;

            Description = Translate("CALVOBEX_VisualizerControl_DragRobot");
            ShortName = Translate("CALVOBEX_VisualizerControl_DragRobot_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");

            Scope = VisualizerCommandScope.Toolbar;
            ImageName = "visualizer_drag_robot.png";

            selectionToJointMap = new List<int>();
            targetObjects = new List<VisualObjectBase>();

            DragModes = new ExtendedObservableCollection<string>();
            // Assigned through the field so the property setter's remove-and-rebuild does not run
            // here; the indicator is built explicitly two lines below.
            dragRobotCurrentToolIndicator = DragRobotCurrentToolIndicator.Axis;

            InitializeDragModes();
            InitializeCurrentToolPositionVisual();

            this.connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;

            this.robotDescriptorContext.DescriptorChanging += RobotDescriptorContext_DescriptorChanging;
            this.robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_DescriptorChanged;
            this.robotDescriptorContext.RobotRepositioned += RobotDescriptorContext_RobotRepositioned;
            this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Rebuilds all three lists for the current robot and descriptor, then selects the first
        /// entry, which is the world mode. It runs again whenever the descriptor changes.
        /// </summary>
        private void InitializeDragModes()
        {
            //clear existing settings
            DragModes.Clear();

            //populate drag options/map
            DragModes.Add(Translate("CALVOBEX_VisualizerControl_DragRobot_World"));
            DragModes.Add(Translate("CALVOBEX_VisualizerControl_DragRobot_Tool"));

            selectionToJointMap.Clear();
            // Placeholders for the world and tool entries, which drive no single joint.
            selectionToJointMap.Add(-1);
            selectionToJointMap.Add(-1);

            targetObjects.Clear();
            // The world and tool modes both use a free X/Y/Z translation handle.
            targetObjects.Add(CreateTranslationTarget(false));
            targetObjects.Add(CreateTranslationTarget(false));

            //add robot joints as targets
            RalveniaRobotBase robot = defaultRobotVisualizerManager.DefaultRobot;
            RobotDescriptor robotDescriptor = robotDescriptorContext.RobotDescriptor;

            if (robot != null && robotDescriptor != null)
            {
                for (int i = 0; i < robotDescriptor.JointCount; i++)
                {
                    JointMotorType jointMotorType;
                    WavefrontVisualObject jointVisual;
                    GplTransform jointTransform;

                    // Joints without a visual are skipped, so a mode index need not equal joint
                    // number + 2. For example, if joint 0 has no visual, index 2 maps to joint 1
                    // and is labelled with 2, since the label uses i + 1.
                    if (robot.GetVisualForKinematicJoint(i, out jointVisual, out jointMotorType, out jointTransform))
                    {
                        selectionToJointMap.Add(i);

                        VisualObjectBase target = null;

                        switch (jointMotorType)
                        {
                            case JointMotorType.Linear:
                                target = CreateTranslationTarget(true);
                                break;
                            case JointMotorType.Rotary:
                                target = CreateRotationTarget();
                                break;
                        }

                        // A null target is still added so that all three lists keep the same
                        // length.
                        targetObjects.Add(target);

                        string label = string.Format(Translate("CALVOBEX_VisualizerControl_DragRobot_Joint"), i + 1);
                        DragModes.Add(label);
                    }
                }
            }

            //set default drag mode
            SelectedDragMode = DragModes.FirstOrDefault();
        }

        /// <summary>
        /// Builds the indicator that matches DragRobotCurrentToolIndicator, moves it to the current
        /// tool pose and adds it to the scene. For any other enum value, currentToolPositionVisual
        /// keeps whatever it already held.
        /// </summary>
        private void InitializeCurrentToolPositionVisual()
        {
            switch (DragRobotCurrentToolIndicator)
            {
                case DragRobotCurrentToolIndicator.Axis:
                    var axis = new AxisVisualObject();
                    axis.CanSelect = false;
                    axis.TotalLength = 50;
                    axis.HeadLength = 5;
                    axis.Radius = 3;
                    currentToolPositionVisual = axis;
                    break;
                case DragRobotCurrentToolIndicator.Sphere:
                    var sphere = new SphereVisualObject();
                    sphere.CanSelect = false;
                    sphere.Radius = 3;
                    sphere.Color = new VisualColor(100, 100, 100);
                    currentToolPositionVisual = sphere;
                    break;
            }

            UpdateCurrentToolPositionVisual();
            AddCurrentToolPositionVisual();
        }

        #endregion


        #region Overridden VisualizerCommandBase Methods

        protected override void OnExecute()
        {
            // ToggleState still holds the old state here: true means dragging is being turned off,
            // so the handle is replaced by the indicator; false means it is being turned on.
            if (ToggleState)
            {
                //remove default target and add current tool visual
                RemoveTargetObject();

                UpdateCurrentToolPositionVisual();
                AddCurrentToolPositionVisual();
            }
            else
            {
                //remove current tool visual and add default target
                AddTargetObject();

                RemoveCurrentToolPositionVisual();
            }

            ToggleState = !ToggleState;
        }

        protected override void OnCheckAvailability()
        {
            // Dragging is offered only while no controller connection is open.
            IsAvailable = !connectionManager.IsConnected;
        }

        protected override void OnAvailabilityChanged()
        {
            base.OnAvailabilityChanged();

            // When the command becomes unavailable, the handle leaves the scene and the indicator
            // returns; ToggleState itself is not changed here.
            if (!IsAvailable)
            {
                //remove target and add current tool visual
                RemoveTargetObject();

                UpdateCurrentToolPositionVisual();
                AddCurrentToolPositionVisual();
            }
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            // The handle and indicator leave the scene, and every constructor subscription is
            // removed so the contexts and connection manager no longer call into this object.
            RemoveTargetObject();
            RemoveCurrentToolPositionVisual();

            connectionManager.ConnectionStateChanged -= ConnectionManager_ConnectionStateChanged;

            robotDescriptorContext.DescriptorChanging -= RobotDescriptorContext_DescriptorChanging;
            robotDescriptorContext.DescriptorChanged -= RobotDescriptorContext_DescriptorChanged;
            robotDescriptorContext.RobotRepositioned -= RobotDescriptorContext_RobotRepositioned;
            robotDescriptorContext.PropertyChanged -= RobotDescriptorContext_PropertyChanged;

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// With singleAxis set, only Z is enabled. This matches JointDrag_AlignRobotToTarget, which
        /// reads only the Z of the handle's offset for linear joints.
        /// </summary>
        private TranslationVisualObject CreateTranslationTarget(bool singleAxis)
        {
            var translation = new TranslationVisualObject();

            //enable axis based on specified value
            if (singleAxis)
            {
                translation.CanTranslateX = false;
                translation.CanTranslateY = false;
                translation.CanTranslateZ = true;
            }
            else
            {
                translation.CanTranslateX = true;
                translation.CanTranslateY = true;
                translation.CanTranslateZ = true;
            }

            //set reasonable size for handles
            translation.TranslationXAxesLength = 200;
            translation.TranslationYAxesLength = 200;
            translation.TranslationZAxesLength = 200;

            //set non selectable object
            translation.CanSelect = false;

            return translation;
        }

        private RotationVisualObject CreateRotationTarget()
        {
            RalveniaRobotBase robot = defaultRobotVisualizerManager.DefaultRobot;
            // Without a robot, the ring defaults to an inner diameter of 180 and an outer diameter
            // of 180 + 40 = 220.
            double innerDiameter = robot?.JointRotationDefaultHandleSize ?? 180;
            double outerDiameter = innerDiameter + (robot?.JointRotationDefaultWidth ?? 40);

            var rotation = new RotationVisualObject();

            //enable rotation around the z axis
            rotation.CanRotateZ = true;

            //set reasonable size for handles
            rotation.RotationAxisInnerDiameter = innerDiameter;
            rotation.RotationAxisOuterDiameter = outerDiameter;

            //set non selectable object
            rotation.CanSelect = false;

            return rotation;
        }

        private VisualObjectBase GetCurrentDragObject()
        {
            // The bounds check makes -1, or an index past the end after a rebuild, return null
            // instead of throwing.
            if (currentDragMode >= 0 && currentDragMode < targetObjects.Count)
            {
                return targetObjects[currentDragMode];
            }

            return null;
        }

        /// <summary>
        /// Places the handle for currentDragMode and adds it to the scene. The PropertyChanged
        /// subscription made here pairs with the unsubscription in RemoveTargetObject. Mode -1 adds
        /// nothing, and a joint mode adds its handle only when JointDrag_UpdateTargetPosition
        /// succeeds.
        /// </summary>
        private void AddTargetObject()
        {
            bool addTarget = true;

            switch (currentDragMode)
            {
                //default mode
                case -1:
                    addTarget = false;
                    break;

                //world mode
                case 0:
                    WorldDrag_UpdateTargetPosition();
                    break;

                //tool mode
                case 1:
                    ToolDrag_UpdateTargetPosition();
                    break;

                //joint mode
                default:
                    addTarget = JointDrag_UpdateTargetPosition();
                    break;
            }

            if (addTarget)
            {
                //add target to scene
                VisualObjectBase dragObject = GetCurrentDragObject();
                if (dragObject != null)
                {
                    VisualizerContext.VisualizerProperties.Scene.AddVisualObject(dragObject);
                    dragObject.PropertyChanged += TargetObject_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Repositions the active handle without adding it to the scene or subscribing again; used
        /// when the robot is moved from outside while dragging is on.
        /// </summary>
        private void UpdateActiveTargetPosition()
        {
            switch (currentDragMode)
            {
                //world mode
                case 0:
                    WorldDrag_UpdateTargetPosition();
                    break;

                //tool mode
                case 1:
                    ToolDrag_UpdateTargetPosition();
                    break;

                //joint mode
                default:
                    JointDrag_UpdateTargetPosition();
                    break;
            }
        }

        /// <summary>
        /// Relies on currentDragMode still pointing at the handle that AddTargetObject added.
        /// </summary>
        private void RemoveTargetObject()
        {
            //remove target from scene
            VisualObjectBase dragObject = GetCurrentDragObject();
            if (dragObject != null)
            {
                VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(dragObject);
                dragObject.PropertyChanged -= TargetObject_PropertyChanged;
            }
        }

        private void RemoveCurrentToolPositionVisual()
        {
            VisualObjectBase visual = currentToolPositionVisual;
            if (visual == null) return;

            VisualizerContext.VisualizerProperties.Scene.RemoveVisualObject(visual);
        }

        private void AddCurrentToolPositionVisual()
        {
            VisualObjectBase visual = currentToolPositionVisual;
            if (visual == null) return;

            VisualizerContext.VisualizerProperties.Scene.AddVisualObject(visual);
        }

        /// <summary>
        /// The current cartesian pose, with the kinematic offset removed, becomes the drag start.
        /// Only X, Y and Z go to the handle, and the orientation stays in dragStartRobotLocation
        /// for WorldDrag_AlignRobotToTarget.
        /// </summary>
        private void WorldDrag_UpdateTargetPosition()
        {
            VisualObjectBase target = GetCurrentDragObject();
            if (target == null) return;

            //store the starting position
            robotDescriptorContext.GetCurrentCartesianPosition(out var position);
            var descriptor = robotDescriptorContext.RobotDescriptor;
            var robotPosition = kinematicService.RemoveKinematicCartesianOffset(descriptor, position);
            dragStartRobotLocation = robotPosition;

            //update target to reflect current cartesian location
            target.Location = new GplTransform(dragStartRobotLocation.X, dragStartRobotLocation.Y, dragStartRobotLocation.Z);

            //no motor type in world mode
            selectedJointMotorType = JointMotorType.Fixed;
        }

        /// <summary>
        /// Combines the handle's X, Y and Z with the orientation held at drag start, adds back the
        /// kinematic offset removed when the handle was placed, and solves for joint values. If
        /// ToJointPosition finds no solution, RobotPosition is left unchanged.
        /// </summary>
        private void WorldDrag_AlignRobotToTarget()
        {
            VisualObjectBase target = GetCurrentDragObject();
            if (target == null) return;

            //get cartesian target
            var position = GplTransform.Identity;
            position.X = target.Location.X;
            position.Y = target.Location.Y;
            position.Z = target.Location.Z;
            position.Yaw = dragStartRobotLocation.Yaw;
            position.Pitch = dragStartRobotLocation.Pitch;
            position.Roll = dragStartRobotLocation.Roll;

            //update robot angles to reflect new target position
            var descriptor = robotDescriptorContext.RobotDescriptor;
            var cartesianTarget = kinematicService.AddKinematicCartesianOffset(descriptor, position);
            if (robotDescriptorContext.ToJointPosition(cartesianTarget, out var jointPosition))
            {
                robotDescriptorContext.RobotPosition = new GplJointPosition(jointPosition);
            }
        }

        /// <summary>
        /// Like world mode, but the handle takes the whole tool pose, orientation included.
        /// </summary>
        private void ToolDrag_UpdateTargetPosition()
        {
            var target = targetObjects[currentDragMode];

            //store the starting position
            robotDescriptorContext.GetCurrentCartesianPosition(out var position);
            var descriptor = robotDescriptorContext.RobotDescriptor;
            var robotPosition = kinematicService.RemoveKinematicCartesianOffset(descriptor, position);
            dragStartRobotLocation = robotPosition;

            //update target to reflect current cartesian location
            target.Location = new GplTransform(dragStartRobotLocation);

            //no motor type in tool mode
            selectedJointMotorType = JointMotorType.Fixed;
        }

        /// <summary>
        /// Uses the handle's whole pose, both position and orientation, as the cartesian target; an
        /// unreachable pose leaves the robot unchanged.
        /// </summary>
        private void ToolDrag_AlignRobotToTarget()
        {
            var targetLocation = new GplTransform(targetObjects[currentDragMode].Location);

            //update robot angles to reflect new target position
            var descriptor = robotDescriptorContext.RobotDescriptor;
            var cartesianTarget = kinematicService.AddKinematicCartesianOffset(descriptor, targetLocation);
            if (robotDescriptorContext.ToJointPosition(cartesianTarget, out var jointPosition))
            {
                robotDescriptorContext.RobotPosition = jointPosition;
            }
        }

        /// <summary>
        /// Places the handle at the joint's frame, which is the joint visual's location composed
        /// with the joint offset, and stores the joint value at the start. Passing
        /// selectedJointMotorType as an out argument writes the field directly. Returns false when
        /// the joint has no handle or no visual, so AddTargetObject skips adding it.
        /// </summary>
        private bool JointDrag_UpdateTargetPosition()
        {
            var jointNumber = selectionToJointMap[currentDragMode];
            var target = targetObjects[currentDragMode];
            if (target == null) return false;

            var robot = defaultRobotVisualizerManager.DefaultRobot;
            var currentJointPosition = robotDescriptorContext.RobotPosition;
            if (!robot.GetVisualForKinematicJoint(jointNumber, out WavefrontVisualObject joint, out selectedJointMotorType, out GplTransform jointOffset))
            {
                return false;
            }

            //use the joint origin to compute the world transformation
            GplTransform jointOrigin = joint.Location;
            dragStartRobotLocation = new GplTransform(jointOrigin) * jointOffset;
            jointStartPosition = currentJointPosition[jointNumber];

            //update target to reflect current joint location
            switch (selectedJointMotorType)
            {
                case JointMotorType.Rotary:
                    // Rotation tracking restarts from the handle's current roll, so the first
                    // update adds only the change since placement.
                    cumulativeRotation = 0;
                    lastRotationPosition = dragStartRobotLocation.Roll;
                    break;
            }

            target.Location = new GplTransform(dragStartRobotLocation);

            return true;
        }

        /// <summary>
        /// Builds a new GplJointPosition from the current one, changes only the dragged joint, and
        /// assigns it back as RobotPosition, which is what moves the robot. Other motor types leave
        /// the values unchanged.
        /// </summary>
        private void JointDrag_AlignRobotToTarget()
        {
            var jointNumber = selectionToJointMap[currentDragMode];
            var target = targetObjects[currentDragMode];
            var descriptor = robotDescriptorContext.RobotDescriptor;
            var currentJointPosition = new GplJointPosition(robotDescriptorContext.RobotPosition);

            //update robot angles to reflect new target position
            switch (selectedJointMotorType)
            {
                case JointMotorType.Linear:
                    // The Z of (-start * handle location) is taken as the travel along the joint
                    // axis. For example, a start value of 100 and a Z of 25 give 125, which is
                    // then clamped.
                    var targetLocationOffset = (-dragStartRobotLocation * target.Location);
                    var value = jointStartPosition + targetLocationOffset.Z;
                    SetJointValue(descriptor, jointNumber, currentJointPosition, value);
                    break;

                case JointMotorType.Rotary:
                    UpdateCumulativeRotation();
                    // For example, a start angle of 30 and a cumulative rotation of 45 give 75
                    // before clamping.
                    value = jointStartPosition + cumulativeRotation;
                    SetJointValue(descriptor, jointNumber, currentJointPosition, value);
                    break;
            }

            robotDescriptorContext.RobotPosition = currentJointPosition;
        }

        /// <summary>
        /// Turns the raw change in roll between updates into a running total. For example, a
        /// previous roll of 170 and a new roll of -175 give a change of -345; that is below -300,
        /// so 360 is added to make it +15. Any step larger than 300 in one update is treated as a
        /// wrap.
        /// </summary>
        private double UpdateCumulativeRotation()
        {
            //calculate the rotation change due to drag
            double newRotation = targetObjects[currentDragMode].Location.Roll;
            double currentRotationChange = newRotation - lastRotationPosition;

            //adjust the drag value to compensate for angle wrap-around
            if (currentRotationChange > 300)
            {
                currentRotationChange -= 360;
            }
            else if (currentRotationChange < -300)
            {
                currentRotationChange += 360;
            }

            lastRotationPosition = newRotation;

            //update the cumulative change since the last rotation around the initial position
            cumulativeRotation += currentRotationChange;

            return cumulativeRotation;
        }

        private void UpdateCurrentToolPositionVisual()
        {
            var robot = defaultRobotVisualizerManager.DefaultRobot;
            var visual = currentToolPositionVisual;
            // Any exception while reading the pose is logged and swallowed, so the indicator stays
            // where it was.
            if (robot == null || visual == null) return;

            try
            {
                //get the current transform
                robotDescriptorContext.GetCurrentCartesianPosition(out var position);
                var descriptor = robotDescriptorContext.RobotDescriptor;
                var robotPosition = kinematicService.RemoveKinematicCartesianOffset(descriptor, position);
                visual.Location = robotPosition;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Clamps the value to the joint's soft limits before writing it. For example, with min
        /// -170 and max 170, a value of 200 becomes 170.
        /// </summary>
        private void SetJointValue(RobotDescriptor descriptor, int jointNumber, GplJointPosition position, double value)
        {
            double min = descriptor.JointSoftMinimumLimits[jointNumber];
            double max = descriptor.JointSoftMaximumLimits[jointNumber];

            //check joint limits
            double newValue = value;
            if (newValue < min) newValue = min;
            if (newValue > max) newValue = max;

            position[jointNumber] = newValue;
        }

        /// <summary>
        /// Each Location change of the handle re-solves the robot for the current mode; all other
        /// property changes are ignored.
        /// </summary>
        private void TargetObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(VisualObjectBase.Location):
                    switch (currentDragMode)
                    {
                        //world mode
                        case 0:
                            WorldDrag_AlignRobotToTarget();
                            break;

                        //tool mode
                        case 1:
                            ToolDrag_AlignRobotToTarget();
                            break;

                        //joint modes
                        default:
                            JointDrag_AlignRobotToTarget();
                            break;
                    }
                    break;
            }
        }

        #endregion

        #region Event Handlers

        private void ConnectionManager_ConnectionStateChanged(bool isConnected)
        {
            // The recheck is queued through BeginInvoke instead of running inside the connection
            // event.
            BeginInvoke(() => OnCheckAvailability(), true);
        }

        private void RobotDescriptorContext_DescriptorChanging(object sender, EventArgs e)
        {
            // The handle is removed while currentDragMode still points at it, before the lists are
            // rebuilt for the new descriptor.
            RemoveTargetObject();
            ToggleState = false;
        }

        private void RobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            // Because ToggleState was cleared in DescriptorChanging, the rebuild adds no handle;
            // only the indicator is refreshed and added.
            InitializeDragModes();

            UpdateCurrentToolPositionVisual();
            AddCurrentToolPositionVisual();
        }

        private void RobotDescriptorContext_RobotRepositioned(object sender, EventArgs e)
        {
            // While dragging is off, only the indicator follows the robot; while it is on, the
            // active handle is moved to the new pose.
            if (!ToggleState)
            {
                UpdateCurrentToolPositionVisual();
            }
            else
            {
                UpdateActiveTargetPosition();
            }
        }

        private void RobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A new tool transformation changes the tool pose, so the indicator is moved while
                // dragging is off.
                case nameof(IRobotDescriptorContext.ToolTransformation):
                    if (!ToggleState)
                    {
                        UpdateCurrentToolPositionVisual();
                    }
                    break;
            }
        }
        #endregion

    }
}
