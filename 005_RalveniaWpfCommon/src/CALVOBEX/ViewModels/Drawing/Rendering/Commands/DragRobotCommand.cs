/*
 * Lets the user drag the visualized robot by a gizmo target placed in the scene. The robot can be
 * moved by its tool centre point, by world position, by tool pose, or one joint at a time. While
 * the toggle is off, a small indicator marks the current tool position instead of the drag target.
 * Each drag mode has a slot at the same index in DragModes, selectionToJointMap and targetObjects,
 * and currentDragMode is that shared index. When a target is placed, the robot's current pose is
 * captured as the drag start. Later Location changes on the target are turned into a new
 * RobotPosition through the kinematic service, or by clamping a single joint. Descriptor and
 * connection events rebuild the modes, refresh the indicator, or disable the command while a
 * controller is connected.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Util.Kinematics;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Util.Extrusions;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class DragRobotCommand : VisualizerToggleCommandBase
    {
        //********************************************************************************
        private readonly IKinematicService kinematicService;

        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IDefaultRobotVisualizerManager defaultRobotVisualizerManager;
        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// Holds the joint number for each drag mode. Entries 0 (World) and 1 (Tool) hold -1, and
        /// later entries hold the real kinematic joint index.
        /// </summary>
        private readonly List<int> selectionToJointMap;
        /// <summary>
        /// Holds one drag sphere per drag mode, at the same index as DragModes. Only the sphere at
        /// currentDragMode is ever in the scene.
        /// </summary>
        private readonly List<SphereVisualObject> targetObjects;

        private string selectedDragMode;
        private JointMotorType selectedJointMotorType;
        /// <summary>
        /// Holds the pose captured when the target was placed. World drag reuses its orientation,
        /// and joint drag measures motion relative to it.
        /// </summary>
        private GplTransform dragStartRobotLocation;
        /// <summary>
        /// Holds the joint's value in the robot position at the moment the joint target was placed.
        /// Joint moves are added to this value.
        /// </summary>
        private double jointStartPosition;
        /// <summary>
        /// Holds the previous Roll of a rotation target. It is used to compute the step since the
        /// last Location change.
        /// </summary>
        private double lastRotationPosition;
        /// <summary>
        /// Holds the running sum of rotation steps since the joint target was placed. Because the
        /// steps are unwrapped first, the sum can exceed one turn.
        /// </summary>
        private double cumulativeRotation;
        private VisualObjectBase currentToolPositionVisual;
        private DragRobotCurrentToolIndicator dragRobotCurrentToolIndicator;
        /// <summary>
        /// Index into DragModes and the parallel lists. It is -1 when SelectedDragMode is not found
        /// in DragModes.
        /// </summary>
        private int currentDragMode;

        //********************************************************************************
        public override string ControlTemplateName { get { return "Template_DragRobotCommand"; } }

        public ExtendedObservableCollection<string> DragModes { get; private set; }

        /// <summary>
        /// The old target is removed before currentDragMode changes, because RemoveTargetObject
        /// finds the target through that index. The new mode's target is added only while dragging
        /// is active.
        /// </summary>
        public string SelectedDragMode { get { return selectedDragMode; } set { if (this.UpdateValue(value, ref selectedDragMode)) { var isEnabled = this.ToggleState; if (isEnabled) { RemoveTargetObject(); } currentDragMode = DragModes.IndexOf(this.SelectedDragMode); if (isEnabled) { AddTargetObject(); } } } }

        /// <summary>
        /// Replaces the indicator: the old visual leaves the scene first, then the new shape is
        /// built, positioned and added.
        /// </summary>
        public DragRobotCurrentToolIndicator DragRobotCurrentToolIndicator { get { return dragRobotCurrentToolIndicator; } set { if (this.UpdateValue(value, ref dragRobotCurrentToolIndicator)) { RemoveCurrentToolPositionVisual(); InitializeCurrentToolPositionVisual(); } } }

        //********************************************************************************
        public DragRobotCommand(ILogService logService, ILanguageService languageService,
            IKinematicService kinematicService,
            IVisualizerService visualizerService,
            IRobotDescriptorContext robotDescriptorContext,
            IDefaultRobotVisualizerManager defaultRobotVisualizerManager,
            ConnectionManager connectionManager)
            : base(logService, languageService, visualizerService)
        {
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.defaultRobotVisualizerManager = defaultRobotVisualizerManager;
            this.connectionManager = connectionManager;

            //Description
            this.Description = Translate("CALVOBEX_VisualizerControl_DragRobot");

            //Short name
            this.ShortName = Translate("CALVOBEX_VisualizerControl_DragRobot_ShortName");

            //Category
            this.Category = Translate("CALVOBEX_VisualizerControl_Category_Robot");

            //Scope
            this.Scope = VisualizerCommandScope.Toolbar;

            //Command image
            this.ImageName = "visualizer_drag_robot.png";

            //Selection
            selectionToJointMap = new List<int>();

            //Targets
            targetObjects = new List<SphereVisualObject>();

            //Drag Options
            DragModes = new ExtendedObservableCollection<string>();

            //Customizable elements
            dragRobotCurrentToolIndicator = DragRobotCurrentToolIndicator.Axis;

            //Initialize
            this.InitializeDragModes();

            // Adds the tool indicator to the scene straight away, since the command starts with
            // dragging off.
            this.InitializeCurrentToolPositionVisual();

            //Events
            this.connectionManager.ConnectionStateChanged += ConnectionManager_ConnectionStateChanged;

            this.robotDescriptorContext.DescriptorChanging += RobotDescriptorContext_DescriptorChanging;

            this.robotDescriptorContext.DescriptorChanged += RobotDescriptorContext_DescriptorChanged;

            this.robotDescriptorContext.RobotRepositioned += RobotDescriptorContext_RobotRepositioned;

            this.robotDescriptorContext.PropertyChanged += RobotDescriptorContext_PropertyChanged;

        }

        //********************************************************************************
        private void InitializeDragModes()
        {
            //Drag modes
            this.DragModes.Clear();
            this.DragModes.Add(Translate("CALVOBEX_VisualizerControl_DragRobot_World"));
            this.DragModes.Add(Translate("CALVOBEX_VisualizerControl_DragRobot_Tool"));

            //Map drag index to joint
            this.selectionToJointMap.Clear();
            // World and Tool drag modes move the whole robot, so they map to no joint.
            this.selectionToJointMap.Add(-1);       //World
            this.selectionToJointMap.Add(-1);       //Tool

            //Target objects
            this.targetObjects.Clear();
            // Each drag mode gets its own sphere, so per-mode handle settings are kept separate.
            this.targetObjects.Add(CreateDragVisualTarget());      //World
            this.targetObjects.Add(CreateDragVisualTarget());      //Tool

            //Add joints
            var robot = this.defaultRobotVisualizerManager.DefaultRobot;
            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            if (robot != null && descriptor != null)
            {
                for (int i = 0; i < descriptor.JointCount; i++)
                {
                    // Only joints that have a visual get a drag mode. For example, with six joints
                    // that all have visuals, DragModes holds 8 entries, and "Joint 1" sits at
                    // index 2 with selectionToJointMap[2] = 0.
                    if (robot.GetVisualForKinematicJoint(i, out var visual, out var _, out var _))
                    {
                        this.selectionToJointMap.Add(i);
                        this.targetObjects.Add(CreateDragVisualTarget());
                        var jointName = String.Format(Translate("CALVOBEX_VisualizerControl_DragRobot_Joint"), i + 1);
                        this.DragModes.Add(jointName);
                    }
                }
            }

            // Selects World (index 0) after a rebuild. Through the property setter, this also
            // recomputes currentDragMode.
            this.SelectedDragMode = DragModes.FirstOrDefault();

        }

        /// <summary>
        /// Builds the indicator chosen by DragRobotCurrentToolIndicator: a 50-long axis, or a grey
        /// sphere of radius 3. Neither can be selected. It then places the indicator at the current
        /// tool position and adds it to the scene.
        /// </summary>
        private void InitializeCurrentToolPositionVisual()
        {
            switch (this.DragRobotCurrentToolIndicator)
            {
                case DragRobotCurrentToolIndicator.Axis:
                    {
                        var axisVisual = new AxisVisualObject();
                        axisVisual.CanSelect = false;
                        axisVisual.TotalLength = 50;
                        axisVisual.HeadLength = 5;
                        axisVisual.Radius = 3;
                        this.currentToolPositionVisual = axisVisual;
                        break;
                    }
                case DragRobotCurrentToolIndicator.Sphere:
                    {
                        var sphereVisual = new SphereVisualObject(0);
                        sphereVisual.CanSelect = false;
                        sphereVisual.Radius = 3;
                        sphereVisual.Color = new VisualColor(100, 100, 100);
                        this.currentToolPositionVisual = sphereVisual;
                        break;
                    }

            }

            UpdateCurrentToolPositionVisual();

            AddCurrentToolPositionVisual();

        }

        /// <summary>
        /// ToggleState still holds the old state here. True means dragging is being switched off:
        /// the target goes and the indicator comes back. False means dragging is being switched on:
        /// the target appears and the indicator is hidden. The flag is flipped only after the scene
        /// is changed.
        /// </summary>
        protected override void OnExecute()
        {
            if (this.ToggleState)
            {
                RemoveTargetObject();
                UpdateCurrentToolPositionVisual();
                AddCurrentToolPositionVisual();
            }
            else
            {
                AddTargetObject();
                RemoveCurrentToolPositionVisual();
            }
            this.ToggleState = !this.ToggleState;

        }

        protected override void OnCheckAvailability()
        {
            // Dragging is offered only while no controller is connected.
            this.IsAvailable = !this.connectionManager.IsConnected;

        }

        protected override void OnAvailabilityChanged()
        {
            base.OnAvailabilityChanged();

            // When the command becomes unavailable, the scene goes back to the non-drag view: the
            // target is removed and the indicator is shown at the current tool position.
            if (!this.IsAvailable)
            {
                this.RemoveTargetObject();
                this.UpdateCurrentToolPositionVisual();
                this.AddCurrentToolPositionVisual();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Takes both visuals out of the scene, then detaches every event handler attached in
            // the constructor.
            this.RemoveTargetObject();
            this.RemoveCurrentToolPositionVisual();

            this.connectionManager.ConnectionStateChanged -= ConnectionManager_ConnectionStateChanged;

            this.robotDescriptorContext.DescriptorChanging -= RobotDescriptorContext_DescriptorChanging;

            this.robotDescriptorContext.DescriptorChanged -= RobotDescriptorContext_DescriptorChanged;

            this.robotDescriptorContext.RobotRepositioned -= RobotDescriptorContext_RobotRepositioned;

            this.robotDescriptorContext.PropertyChanged -= RobotDescriptorContext_PropertyChanged;

            base.Dispose(disposing);
        }

        //********************************************************************************
        private SphereVisualObject CreateDragVisualTarget()
        {
            // The sphere's translation axes are 200 long. Its rotation ring is sized from the
            // robot's joint handle settings, or 180 and 40 when there is no robot. In that default
            // case the inner diameter is 180 and the outer is 180 + 40 = 220.
            var result = new SphereVisualObject(0)
            {
                Color = new VisualColor(255, 215, 0),
                Radius = 25,
                TranslationXAxesLength = 200,
                TranslationYAxesLength = 200,
                TranslationZAxesLength = 200,
            };

            var robot = this.defaultRobotVisualizerManager.DefaultRobot;

            var outerDiameter = (robot != null) ? robot.JointRotationDefaultHandleSize : 180;
            var thickness = (robot != null) ? robot.JointRotationDefaultWidth : 40;

            result.RotationAxisInnerDiameter = outerDiameter;
            result.RotationAxisOuterDiameter = outerDiameter + thickness;
            result.CanSelect = false;

            return result;

        }

        /// <summary>
        /// Returns null for -1 or any index outside targetObjects, so callers can skip the scene
        /// work.
        /// </summary>
        private SphereVisualObject GetCurrentDragObject()
        {
            if (currentDragMode >= 0 && currentDragMode < targetObjects.Count)
            {
                return this.targetObjects[currentDragMode];
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Positions the target for the current mode before adding it to the scene. Index -1, or a
        /// joint whose visual cannot be found, leaves the scene unchanged. The PropertyChanged
        /// subscription here is what turns target drags into robot moves.
        /// </summary>
        private void AddTargetObject()
        {
            bool isValid = true;

            switch (currentDragMode)
            {
                case -1:
                    {
                        isValid = false;
                        break;
                    }
                case 0:
                    {
                        WorldDrag_UpdateTargetPosition();
                        break;
                    }
                case 1:
                    {
                        ToolDrag_UpdateTargetPosition();
                        break;
                    }

                default:
                    {
                        isValid = JointDrag_UpdateTargetPosition();
                        break;
                    }

            }

            if (isValid)
            {
                var visualObject = GetCurrentDragObject();

                if (visualObject != null)
                {
                    this.VisualizerService.Scene.AddVisualObject(visualObject);
                    visualObject.PropertyChanged += TargetObject_PropertyChanged;
                }

            }

        }

        /// <summary>
        /// Re-places the target for the current mode without adding it to the scene or subscribing
        /// again. This is used when the robot moves while dragging is on.
        /// </summary>
        private void UpdateActiveTargetPosition()
        {
            switch (currentDragMode)
            {
                case 0:
                    {
                        WorldDrag_UpdateTargetPosition();
                        break;
                    }
                case 1:
                    {
                        ToolDrag_UpdateTargetPosition();
                        break;
                    }

                default:
                    {
                        JointDrag_UpdateTargetPosition();
                        break;
                    }

            }

        }

        /// <summary>
        /// Undoes AddTargetObject for the current mode, including the Location subscription.
        /// </summary>
        private void RemoveTargetObject()
        {
            var targetObject = GetCurrentDragObject();

            if (targetObject != null)
            {
                this.VisualizerService.Scene.RemoveVisualObject(targetObject);
                targetObject.PropertyChanged -= TargetObject_PropertyChanged;
            }
        }

        private void RemoveCurrentToolPositionVisual()
        {
            var visual = this.currentToolPositionVisual;

            if (visual == null)
                return;

            this.VisualizerService.Scene.RemoveVisualObject(visual);
        }

        private void AddCurrentToolPositionVisual()
        {
            var visual = this.currentToolPositionVisual;

            if (visual == null)
                return;

            this.VisualizerService.Scene.AddVisualObject(this.currentToolPositionVisual);
        }

        /// <summary>
        /// Removes the kinematic offset from the current Cartesian position to get the robot tool
        /// pose, and stores it as the drag start. The sphere takes only that position, with no
        /// orientation, and can only be translated.
        /// </summary>
        private void WorldDrag_UpdateTargetPosition()
        {
            var targetObject = GetCurrentDragObject();

            if(targetObject == null)
            {
                return;
            }

            //Compute world target
            this.robotDescriptorContext.GetCurrentCartesianPosition(out var kinematicTcp);

            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            var robotTcp = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, kinematicTcp);

            this.dragStartRobotLocation = robotTcp;

            //Target
            targetObject.Location = new GplTransform(dragStartRobotLocation.X, dragStartRobotLocation.Y, dragStartRobotLocation.Z);
            targetObject.CanTranslateX = true;
            targetObject.CanTranslateY = true;
            targetObject.CanTranslateZ = true;
            targetObject.CanRotateX = false;
            targetObject.CanRotateY = false;
            targetObject.CanRotateZ = false;

            // Clears the motor type, so a later joint drag cannot reuse a stale type.
            this.selectedJointMotorType = default(JointMotorType);

        }

        /// <summary>
        /// Combines the target's position with the orientation stored at drag start. It then adds
        /// the kinematic offset back and solves for joints. If ToJointPosition fails, for example
        /// because the point cannot be reached, the robot stays where it is.
        /// </summary>
        private void WorldDrag_AlignRobotToTarget()
        {
            var targetObject = GetCurrentDragObject();

            if (targetObject == null)
            {
                return;
            }

            //Intended robot position
            var intentRobotTCP = GplTransform.Identity;
            intentRobotTCP.X = targetObject.Location.X;
            intentRobotTCP.Y = targetObject.Location.Y;
            intentRobotTCP.Z = targetObject.Location.Z;
            intentRobotTCP.Yaw = dragStartRobotLocation.Yaw;
            intentRobotTCP.Pitch = dragStartRobotLocation.Pitch;
            intentRobotTCP.Roll = dragStartRobotLocation.Roll;

            //Desired kinematic robot position
            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            var intentKinematicTCP = this.kinematicService.AddKinematicCartesianOffset(descriptor, intentRobotTCP);

            if (this.robotDescriptorContext.ToJointPosition(intentKinematicTCP, out var jointPosition))
            {
                this.robotDescriptorContext.RobotPosition = new GplJointPosition(jointPosition);
            }

        }

        /// <summary>
        /// Works like world drag, but the target copies the full pose, orientation included.
        /// ToolDrag_AlignRobotToTarget then sends that whole pose back to the robot.
        /// </summary>
        private void ToolDrag_UpdateTargetPosition()
        {
            var targetObject = (VisualObjectBase)this.targetObjects[currentDragMode];

            //Compute world target
            this.robotDescriptorContext.GetCurrentCartesianPosition(out var kinematicTcp);

            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            var robotTcp = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, kinematicTcp);

            this.dragStartRobotLocation = robotTcp;

            //Target
            targetObject.Location = new GplTransform(dragStartRobotLocation);
            targetObject.CanTranslateX = true;
            targetObject.CanTranslateY = true;
            targetObject.CanTranslateZ = true;
            targetObject.CanRotateX = false;
            targetObject.CanRotateY = false;
            targetObject.CanRotateZ = false;

            this.selectedJointMotorType = default(JointMotorType);

        }

        /// <summary>
        /// Uses the target's whole transform as the intended tool pose, and applies it only when
        /// the joint solution succeeds.
        /// </summary>
        private void ToolDrag_AlignRobotToTarget()
        {
            var targetLocation = new GplTransform(this.targetObjects[currentDragMode].Location);

            var descriptor = this.robotDescriptorContext.RobotDescriptor;

            var intentKinematicTCP = this.kinematicService.AddKinematicCartesianOffset(descriptor, targetLocation);

            if (this.robotDescriptorContext.ToJointPosition(intentKinematicTCP, out var jointPosition))
            {
                this.robotDescriptorContext.RobotPosition = jointPosition;
            }

        }

        /// <summary>
        /// Returns false when the joint has no visual, and AddTargetObject then leaves the target
        /// out. The joint's motor type comes from the robot visual. The target is placed at the
        /// joint visual's location multiplied by the descriptor-to-visual offset.
        /// </summary>
        private bool JointDrag_UpdateTargetPosition()
        {
            var jointNumber = selectionToJointMap[this.currentDragMode];
            var targetObject = this.targetObjects[this.currentDragMode];
            var robot = this.defaultRobotVisualizerManager.DefaultRobot;
            var originalPosition = this.robotDescriptorContext.RobotPosition;

            if (!robot.GetVisualForKinematicJoint(jointNumber, out var robotVisual, out selectedJointMotorType, out var descriptor2VisualOffset))
            {
                return false;
            }

            var robotJointTransform = robotVisual.Location;
            var targetTransform = new GplTransform(robotJointTransform) * descriptor2VisualOffset;

            dragStartRobotLocation = targetTransform;
            jointStartPosition = originalPosition[jointNumber];

            //Target
            switch (selectedJointMotorType)
            {
                // A linear joint allows only translation along the target's Z axis.
                case JointMotorType.Translation:
                    {
                        targetObject.CanTranslateX = false;
                        targetObject.CanTranslateY = false;
                        targetObject.CanTranslateZ = true;
                        targetObject.CanRotateX = false;
                        targetObject.CanRotateY = false;
                        targetObject.CanRotateZ = false;

                        break;
                    }

                // A rotary joint allows only rotation about Z. The rotation tracking restarts from
                // the current Roll, so a new drag never carries rotation from an earlier one.
                case JointMotorType.Rotation:
                    {
                        targetObject.CanTranslateX = false;
                        targetObject.CanTranslateY = false;
                        targetObject.CanTranslateZ = false;
                        targetObject.CanRotateX = false;
                        targetObject.CanRotateY = false;
                        targetObject.CanRotateZ = true;

                        this.cumulativeRotation = 0;
                        this.lastRotationPosition = dragStartRobotLocation.Roll;

                        break;
                    }

            }

            // Location is set last, after the allowed axes are configured.
            targetObject.Location = new GplTransform(dragStartRobotLocation);

            return true;

        }

        /// <summary>
        /// Copies the current joint position and changes only the dragged joint, then assigns the
        /// whole position back. The other joints keep their values.
        /// </summary>
        private void JointDrag_AlignRobotToTarget()
        {
            var jointNumber = selectionToJointMap[this.currentDragMode];
            var targetObject = this.targetObjects[this.currentDragMode];
            var descriptor = this.robotDescriptorContext.RobotDescriptor;
            var newPosition = new GplJointPosition(this.robotDescriptorContext.RobotPosition);
            
            switch (this.selectedJointMotorType)
            {
                case JointMotorType.Translation:
                    // The Z of (negated start transform × current target location) is added to the
                    // joint's start value. For example, if the start value is 100 and that Z is
                    // 25, the joint is asked to go to 125, subject to its soft limits.
                    var translationDiff = (-dragStartRobotLocation * targetObject.Location).Z;
                    var translationValue = this.jointStartPosition + translationDiff;
                    this.SetJointValue(descriptor, jointNumber, newPosition, translationValue);
                    break;

                case JointMotorType.Rotation:
                    // Rotation uses the accumulated sum rather than the raw Roll. This way,
                    // wrapping of the reported angle does not make the joint jump.
                    UpdateCumulativeRotation();
                    var rotationValue = this.jointStartPosition + cumulativeRotation;                 
                    this.SetJointValue(descriptor, jointNumber, newPosition, rotationValue);
                    break;

            }

            this.robotDescriptorContext.RobotPosition = newPosition;

        }

        /// <summary>
        /// Takes the change in the target's Roll since the last call. A step above 300 or below
        /// -300 is treated as a wrap, and 360 is taken off or added. For example, last 170 and new
        /// -175 gives -345, which becomes +15. The method then adds the step to the running sum and
        /// stores the new Roll.
        /// </summary>
        private double UpdateCumulativeRotation()
        {
            var radians = this.targetObjects[this.currentDragMode].Location.Roll;
            var rotationSinceLast = radians - this.lastRotationPosition;

            if (rotationSinceLast > 300)
            {
                rotationSinceLast -= 360;
            }
            else if (rotationSinceLast < -300)
            {
                rotationSinceLast += 360;
            }

            this.lastRotationPosition = radians;
            this.cumulativeRotation += rotationSinceLast;

            return cumulativeRotation;

        }

        /// <summary>
        /// Moves the indicator to the current tool pose, with the kinematic offset removed. It does
        /// nothing without a robot or an indicator. Errors are logged rather than thrown, so event
        /// handlers calling it are not interrupted.
        /// </summary>
        private void UpdateCurrentToolPositionVisual()
        {
            var defaultRobot = this.defaultRobotVisualizerManager.DefaultRobot;
            var visual = this.currentToolPositionVisual;

            if (defaultRobot == null || visual == null)
                return;

            try
            {
                this.robotDescriptorContext.GetCurrentCartesianPosition(out var kinematicTcp);

                var descriptor = robotDescriptorContext.RobotDescriptor;

                var robotTcp = this.kinematicService.RemoveKinematicCartesianOffset(descriptor, kinematicTcp);

                visual.Location = robotTcp;

            }
            catch(Exception error)
            {
                this.Log(error);
            }
        }

        /// <summary>
        /// Allows us to trim the joint position.
        /// </summary>
        private void SetJointValue(RobotDescriptor descriptor, int jointNumber, GplJointPosition position, double value)
        {
            // Clamps the value into the joint's soft limits and writes it into the given position
            // in place. For example, with limits -170 and 170, a value of 200 is stored as 170.
            var minValue = descriptor.JointSoftMinimumLimits[jointNumber];
            var maxValue = descriptor.JointSoftMaximumLimits[jointNumber];

            var newValue = value;

            //Min limit
            if (newValue < minValue)
            {
                newValue = minValue;
            }

            //Max limit
            if (newValue > maxValue)
            {
                newValue = maxValue;
            }

            position[jointNumber] = newValue;

        }

        //********************************************************************************
        private void TargetObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Location changes drive the robot. The current drag mode picks which alignment
            // to run.
            if (e.PropertyName == nameof(VisualObjectBase.Location))
            {
                switch (this.currentDragMode)
                {
                    case 0:
                        {
                            WorldDrag_AlignRobotToTarget();
                            break;
                        }

                    case 1:
                        {
                            ToolDrag_AlignRobotToTarget();
                            break;
                        }

                    default:
                        {
                            JointDrag_AlignRobotToTarget();
                            break;
                        }

                }

            }

        }

        //********************************************************************************
        private void ConnectionManager_ConnectionStateChanged(bool isConnected)
        {
            // Queues the availability check through BeginInvoke instead of running it inside the
            // connection event.
            this.BeginInvoke(() => this.OnCheckAvailability(), true);

        }

        /// <summary>
        /// The target is removed while the old lists still match currentDragMode. Those lists are
        /// about to be rebuilt, and the toggle is switched off.
        /// </summary>
        private void RobotDescriptorContext_DescriptorChanging(object sender, EventArgs e)
        {
            this.RemoveTargetObject();
            this.ToggleState = false;

        }

        private void RobotDescriptorContext_DescriptorChanged(object sender, EventArgs e)
        {
            // Rebuilds modes and targets for the new robot, then puts the tool indicator back in
            // the scene.
            this.InitializeDragModes();
            this.UpdateCurrentToolPositionVisual();
            this.AddCurrentToolPositionVisual();

        }

        private void RobotDescriptorContext_RobotRepositioned(object sender, EventArgs e)
        {
            if (!this.ToggleState)
            {
                //We need to update the current tool position so the visual
                //indicators properly track how the robot is being moved by other applications.
                this.UpdateCurrentToolPositionVisual();
                return;
            }

            //Expected behavior from here on, the drag object has already been placed in the scene
            //so we need to make sure that the visualization of the target location didn't snap
            //back to the old position

            this.UpdateActiveTargetPosition();
        }
        private void RobotDescriptorContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A tool change moves the tool pose, so the indicator follows it, but only while
            // dragging is off.
            if (e.PropertyName == nameof(IRobotDescriptorContext.ToolTransformation))
            {
                if (!this.ToggleState)
                {
                    this.UpdateCurrentToolPositionVisual();
                }
            }
        }
    } 
}
