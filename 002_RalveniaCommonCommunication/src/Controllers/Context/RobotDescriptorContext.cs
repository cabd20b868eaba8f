/*
 * Holds a robot model, its current joint position and its tool offset, and answers kinematic
 * questions by passing them to an injected kinematic service. Each kinematic query first asks the
 * service whether the current descriptor is supported, and otherwise returns an identity
 * transform, zero, an empty position or false. Replacing the descriptor raises DescriptorChanging,
 * swaps it, resets the joint position and rail axis index from the new model, calls the
 * overridable HandleRobotDefinitionChanged hook and then raises DescriptorChanged. Joint position
 * changes raise RailMoved when the value on the rail axis differs.
 */
using System;

using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers.Kinematics;

namespace Ralvenia.Common.Communication.Controllers.Context
{
    public class RobotDescriptorContext : NotifierBase, IRobotDescriptorContext
    {
        /// <summary>
        /// Raised before the field is replaced, so handlers still read the old descriptor through
        /// RobotDescriptor.
        /// </summary>
        public event EventHandler<EventArgs> DescriptorChanging;
        public event EventHandler<EventArgs> DescriptorChanged;
        /// <summary>
        /// Raised only by RepositionRobot, after the new position is stored; plain RobotPosition
        /// assignments do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> RobotRepositioned;
        /// <summary>
        /// Raised by the RobotPosition setter when the joint value at railAxisIndex changes.
        /// </summary>
        public event EventHandler<EventArgs> RailMoved;

        // Initialized by constructor
        private readonly IKinematicService kinematicService;
        private RobotDescriptor robotDescriptor;
        private GplJointPosition robotPosition;
        private GplTransform toolTransformation;
        /// <summary>
        /// Index of the rail joint as reported by the service, or 0 when the descriptor is
        /// unsupported; the setter treats 0 as no rail, so a joint at index 0 is never watched.
        /// </summary>
        private int railAxisIndex;
        private string customHeadResourceIdentifier;
        private string customGripperResourceIdentifier;

        // Public Properties
        public RobotDescriptor RobotDescriptor
        {
            get
            {
                return robotDescriptor;
            }
            set
            {
                // When the field is null the null-conditional yields null, which is not true, so
                // the first assignment always goes through; an equal descriptor skips every step
                // below, events included.
                if (robotDescriptor?.Equals(value) != true)
                {
                    OnDescriptorChanging();
                    robotDescriptor = value;
                    // Position and rail index are refreshed before the hook and events so
                    // listeners see state that matches the new model; the field is written
                    // directly, so no RailMoved is raised here.
                    InitializeDefaultRobotPosition();
                    InitializeRailAxis();
                    HandleRobotDefinitionChanged();
                    OnPropertyChanged(nameof(RobotDescriptor));
                    OnDescriptorChanged();
                }
            }
        }
        public bool IsValid
        {
            get { return kinematicService.IsSupported(this.RobotDescriptor); }
        }
        public GplJointPosition RobotPosition
        {
            get
            {
                return robotPosition;
            }
            set
            {
                // Only a rail index above zero enables the rail check.
                if (railAxisIndex > 0)
                {
                    // The old value is kept because UpdateValue writes the field through ref.
                    GplJointPosition fromPosition = robotPosition;
                    // The rail comparison runs only when UpdateValue returns true.
                    if (UpdateValue(value, ref robotPosition, nameof(RobotPosition)))
                    {
                        HandleRailMotion(fromPosition, robotPosition);
                    }
                }
                else
                {
                    UpdateValue(value, ref robotPosition, nameof(RobotPosition));
                }
            }
        }
        public GplTransform ToolTransformation
        {
            get
            {
                return toolTransformation;
            }
            set
            {
                if (UpdateValue(value, ref toolTransformation, nameof(ToolTransformation)))
                {
                    // The hook runs only when UpdateValue reports a change.
                    HandleRobotDefinitionChanged();
                }
            }
        }
        public GplTransform BaseTransformation
        {
            // Always identity, so ToJointPosition and ToCartesianPosition work in the robot's own
            // base frame.
            get { return GplTransform.Identity; }
        }
        public int RobotConfiguration
        {
            get
            {
                RobotDescriptor descriptor = this.RobotDescriptor;
                if (kinematicService.IsSupported(descriptor) == false)
                {
                    return 0;
                }

                // The configuration is computed from the current joint values, not from any
                // position passed in elsewhere.
                double[] jointValues = RobotPosition.ToArray();
                return kinematicService.GetConfiguration(robotDescriptor, ToolTransformation, jointValues);
            }
        }
        public string CustomHeadResourceIdentifier
        {
            get
            {
                return customHeadResourceIdentifier;
            }
            set
            {
                UpdateValue(value, ref customHeadResourceIdentifier, nameof(CustomHeadResourceIdentifier));
            }
        }
        public string CustomGripperResourceIdentifier
        {
            get
            {
                return customGripperResourceIdentifier;
            }
            set
            {
                UpdateValue(value, ref customGripperResourceIdentifier, nameof(CustomGripperResourceIdentifier));
            }
        }

        // Constructors
        public RobotDescriptorContext(IKinematicService kinematicService)
        {
            // Assigned before the initializers because each of them calls the service.
            this.kinematicService = kinematicService;
            // The descriptor must come first: the default position, rail index and default tool
            // are all derived from it.
            InitializeDefaultRobotDescriptor();
            InitializeDefaultRobotPosition();
            InitializeRailAxis();
        }

        // Public Methods
        public bool GetCurrentCartesianPosition(out GplTransform transform)
        {
            return ToCartesianPosition(RobotPosition, out transform);
        }
        public bool GetCurrentCartesianFlangePosition(out GplTransform transform)
        {
            RobotDescriptor descriptor = this.RobotDescriptor;
            if (kinematicService.IsSupported(descriptor) == false)
            {
                transform = GplTransform.Identity;
                return false;
            }

            double[] jointValues = RobotPosition.ToArray();
            // Identity for both base and tool, so the result is the bare flange pose, unlike
            // GetCurrentCartesianPosition, which applies ToolTransformation.
            transform = kinematicService.ForwardKinematics(descriptor, GplTransform.Identity, GplTransform.Identity, jointValues);
            return true;
        }
        public GplTransform GetDefaultToolOffset()
        {
            RobotDescriptor descriptor = this.RobotDescriptor;
            if (kinematicService.IsSupported(descriptor) == false)
            {
                return GplTransform.Identity;
            }

            GplTransform toolOffset = kinematicService.GetDefaultTool(descriptor);
            return toolOffset;
        }
        public bool ToJointPosition(GplTransform transform, out GplJointPosition jointPosition)
        {
            // Passing the current RobotConfiguration asks the solver for a solution in the pose
            // family the robot is in now.
            return ToJointPosition(transform, RobotConfiguration, out jointPosition);
        }
        public bool ToJointPosition(GplTransform transform, int configuration, out GplJointPosition jointPosition)
        {
            int errorCode;
            return ToJointPosition(transform, configuration, out jointPosition, out errorCode);
        }
        public bool ToJointPosition(GplTransform transform, int configuration, out GplJointPosition jointPosition, out int errorCode)
        {
            RobotDescriptor descriptor = this.RobotDescriptor;
            if (kinematicService.IsSupported(descriptor) == false)
            {
                jointPosition = new GplJointPosition();
                // An unsupported descriptor gives errorCode 0 together with false, so callers must
                // check the return value rather than the code.
                errorCode = 0;
                return false;
            }

            // The current joints seed the solver; the array is passed by ref and holds the
            // solution when the call returns.
            double[] initialJointValues = RobotPosition.ToArray();
            errorCode = kinematicService.InverseKinematics(descriptor, BaseTransformation, ToolTransformation, transform, configuration, ref initialJointValues);
            // A non-negative code means success; a negative one yields an empty position and
            // false.
            jointPosition = errorCode >= 0 ? new GplJointPosition(initialJointValues) : new GplJointPosition();
            return errorCode >= 0;
        }
        public bool ToCartesianPosition(GplJointPosition jointPosition, out GplTransform transform)
        {
            int configuration;
            return ToCartesianPosition(jointPosition, out transform, out configuration);
        }
        public bool ToCartesianPosition(GplJointPosition jointPosition, out GplTransform transform, out int configuration)
        {
            RobotDescriptor descriptor = this.RobotDescriptor;
            if (kinematicService.IsSupported(descriptor) == false)
            {
                transform = GplTransform.Identity;
                configuration = 0;
                return false;
            }

            double[] jointValues = jointPosition.ToArray();
            transform = kinematicService.ForwardKinematics(descriptor, BaseTransformation, ToolTransformation, jointValues);
            // The configuration is taken from the given joint values, not from RobotPosition.
            configuration = kinematicService.GetConfiguration(robotDescriptor, ToolTransformation, jointValues);
            return true;
        }
        public bool IsInRange(GplJointPosition jointPosition)
        {
            int outOfRangeAxisMask;
            string bitText;
            return IsInRange(jointPosition, out outOfRangeAxisMask, out bitText);
        }
        public bool IsInRange(GplJointPosition jointPosition, out int outOfRangeAxisMask, out string bitText)
        {
            // Outputs are set first so that an unsupported descriptor still returns a mask of 0
            // and empty text, with false.
            outOfRangeAxisMask = 0;
            bitText = "";

            RobotDescriptor descriptor = this.RobotDescriptor;
            if (kinematicService.IsSupported(descriptor) == false)
            {
                return false;
            }

            double[] jointValues = jointPosition.ToArray();
            // Bit n set means joint n+1 is out of range; 0 means every joint is within limits.
            outOfRangeAxisMask = kinematicService.InRange(descriptor, jointValues);
            if (outOfRangeAxisMask != 0)
            {
                int axisIndex = 0;
                int axisBit = 1;
                // For example, mask 5 (binary 101) with three joints: bit 1 matches and gives "1",
                // bit 2 does not, bit 4 matches and gives "1, 3". Bits at or above JointCount add
                // no text but still make the result false.
                while (axisIndex < descriptor.JointCount)
                {
                    if ((outOfRangeAxisMask & axisBit) == axisBit)
                    {
                        if (bitText.Length > 0)
                        {
                            bitText += ", ";
                        }
                        bitText += StringUtils.ToString(axisIndex + 1);
                    }
                    ++axisIndex;
                    axisBit *= 2;
                }
            }

            return outOfRangeAxisMask == 0;
        }
        public void RepositionRobot(GplJointPosition position)
        {
            // Assigning through the property means RailMoved, when it fires, comes before
            // RobotRepositioned.
            RobotPosition = position;
            RobotRepositioned?.Invoke(this, EventArgs.Empty);
        }
        public void Update(IRobotDescriptorContext context)
        {
            CustomGripperResourceIdentifier = context.CustomGripperResourceIdentifier;
            CustomHeadResourceIdentifier = context.CustomHeadResourceIdentifier;
            // When the new descriptor equals the current one, the setter does nothing, so the two
            // calls below still run to refresh the state.
            RobotDescriptor = new RobotDescriptor(context.RobotDescriptor);
            ToolTransformation = context.ToolTransformation;
            InitializeRailAxis();
            // The position becomes the new model's default pose; the other context's RobotPosition
            // is not taken over.
            InitializeDefaultRobotPosition();
        }

        // Protected Methods
        protected virtual void HandleRobotDefinitionChanged()
        {
        }

        // Private Methods
        private void InitializeDefaultRobotDescriptor()
        {
            // Fields are written directly, so no events fire and the hook is not reached while the
            // constructor runs.
            robotDescriptor = SolverPRRR.CreatePF400RobotDescriptor(
                PF400ZColumnLength.Short, PF400Size.Standard, PF400TransverseLength.None, PF400TransverseMount.Standard, PF400Head.SingleHead23N);
            // GetDefaultToolOffset reads RobotDescriptor and the service, so both must already be
            // set.
            toolTransformation = GetDefaultToolOffset();
        }
        private void InitializeDefaultRobotPosition()
        {
            RobotDescriptor descriptor = robotDescriptor;
            if (kinematicService.IsSupported(descriptor))
            {
                robotPosition = kinematicService.GetDefaultPosition(descriptor);
            }
            else
            {
                robotPosition = new GplJointPosition();
            }
        }
        private void InitializeRailAxis()
        {
            RobotDescriptor descriptor = robotDescriptor;
            if (kinematicService.IsSupported(descriptor))
            {
                railAxisIndex = kinematicService.GetRailAxis(descriptor);
            }
            else
            {
                railAxisIndex = 0;
            }
        }
        private void OnDescriptorChanging()
        {
            DescriptorChanging?.Invoke(this, EventArgs.Empty);
        }
        private void OnDescriptorChanged()
        {
            DescriptorChanged?.Invoke(this, EventArgs.Empty);
        }
        private void HandleRailMotion(GplJointPosition fromPosition, GplJointPosition toPosition)
        {
            // This local copy shadows the field of the same name.
            int railAxisIndex = this.railAxisIndex;
            double fromPositionRail = fromPosition[railAxisIndex];
            double toPositionRail = toPosition[railAxisIndex];
            // An exact comparison, so any difference on the rail joint raises RailMoved.
            if (fromPositionRail != toPositionRail)
            {
                RailMoved?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
