namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    using System.Collections.Generic;

    using Ralvenia.Common.Communication.Controllers;
    using Ralvenia.Common.Communication.Controllers.Kinematics;
    using Ralvenia.Common.Communication.Managers.Projects.Variables;
    using Ralvenia.Common.Core.Util;

    /// <summary>
    /// Represents a location the robot can be at (either cartesian or joint)
    /// </summary>
    public class TrajectoryLocation
    {
        /// <summary>
        /// Gets a value indicating whether the location is cartesian (true -  transform accessible) or joint (false - joint position accessible)
        /// </summary>
        public bool IsCartesian => this.CartesianPosition != null;
        
        /// <summary>
        /// Gets or sets the configuration
        /// </summary>
        public int Configuration { get; set; }

        /// <summary>
        /// Gets the cartesian position
        /// </summary>
        public GplTransform CartesianPosition { get; private set;}

        /// <summary>
        /// Gets the joint position
        /// </summary>
        public GplJointPosition JointPosition { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryLocation"/> class
        /// </summary>
        /// <param name="transform">The transform</param>
        /// <param name="configuration">The configuration</param>
        public TrajectoryLocation(GplTransform transform, int configuration)
        {
            // The transform is copied, so later changes to the caller's transform do not move this
            // location; JointPosition stays null, which is what makes IsCartesian true.
            this.CartesianPosition = new(transform);
            this.Configuration = configuration;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryLocation"/> class
        /// </summary>
        /// <param name="position">The position</param>
        public TrajectoryLocation(GplJointPosition position)
        {
            // The joint position is copied and CartesianPosition stays null, so IsCartesian is
            // false and Configuration keeps its default of 0.
            this.JointPosition = new(position);
        }
    }

    /// <summary>
    /// Represents parameters which can be used to control trajectory generation
    /// </summary>
    public class TrajectoryParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryParameters"/> class
        /// </summary>
        public TrajectoryParameters(RobotDescriptor descriptor, GplJointPosition startPosition, params TrajectoryLocation[] locations)
        {
            // Descriptor can only be set here, so a parameter set is tied to one robot for its
            // whole life.
            this.Descriptor = descriptor;
            this.StartPosition = startPosition;
            // The reference position starts out as the same object as the start position; callers
            // that need a different reference must assign it after construction.
            this.ReferencePosition = startPosition;
            // The locations are copied into a private list, so later changes to the caller's array
            // do not change the plan; a null array throws here on Length.
            this.locations = new List<TrajectoryLocation>(locations.Length);
            this.locations.AddRange(locations);
            // Every new parameter set starts from the profile built from this module name; callers
            // replace Profile to change speeds or the straight-line flag.
            this.Profile = new ProfileData("GModule.gpo");
            this.BaseTransform = new();
            // Base and tool transforms start as default-constructed transforms, so they are never
            // null unless a caller assigns null.
            this.ToolTransform = new();
            // The default update interval is 0.004 seconds, so one second of motion gives 250
            // trajectory points.
            this.TrajectoryTick = 0.004;
        }

        /// <summary>
        /// Gets or sets the descriptor
        /// </summary>
        public RobotDescriptor Descriptor { get; private set; }
        
        /// <summary>
        /// Gets or sets the base transform applied to the robot motion
        /// </summary>
        public GplTransform BaseTransform { get; set; }

        /// <summary>
        /// Gets or sets the toll transform applied to the robot motion
        /// </summary>
        public GplTransform ToolTransform { get; set; }

        /// <summary>
        /// Gets or sets the start position for the trajectory plan
        /// </summary>
        public GplJointPosition StartPosition { get; set; }

        /// <summary>
        /// Gets or sets the reference position for the move
        /// </summary>
        public GplJointPosition ReferencePosition { get; set; }

        /// <summary>
        /// Gets the array of locations for the plan
        /// </summary>
        public TrajectoryLocation[] Locations => locations.ToArray();

        /// <summary>
        /// Gets a <see cref="TrajectoryMotionType"/> that represents the locations involved in this plan
        /// </summary>
        public TrajectoryMotionType MotionType
        {
            get
            {
                // The motion type follows only the profile's Straight flag; whether the locations
                // are cartesian or joint has no effect on it.
                if (this.Profile.Straight)
                {
                    return TrajectoryMotionType.CartesianInterpolated;
                }

                return TrajectoryMotionType.JointInterpolated;
            }
        }

        /// <summary>
        /// Gets or sets the profile data for this plan
        /// </summary>
        public ProfileData Profile { get; set; }

        /// <summary>
        /// Gets or sets the number of cartesian axes
        /// </summary>
        public int NumberOfCartesianAxes { get; set; }

        /// <summary>
        /// Gets or sets the number of independent cartesian axes
        /// </summary>
        public int NumberOfIndependentCartesianAxes { get; set; }

        /// <summary>
        /// Gets or sets the number of cartesian degrees of freedom
        /// </summary>
        public int NumberOfCartesianDegreesOfFreedom { get; set; }

        /// <summary>
        /// Gets or sets the trajectory update interval in seconds
        /// </summary>
        public double TrajectoryTick { get; set; }

        /// <summary>
        /// Gets or sets the minimum time for a move to complete
        /// </summary>
        public double MinimumMoveTime { get; set; }
 
        /// <summary>
        /// The list of locations for the plan
        /// </summary>
        private readonly List<TrajectoryLocation> locations;
    }

    /// <summary>
    /// Class to encapsulate all the required information; return values from functions, equations and values required to calculate the we on a segeyment.
    /// </summary>
    internal class TrajectoryMotionBlock : ITrajectoryInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryMotionBlock"/> class
        /// </summary>
        /// <param name="startLocation">The start location</param>
        /// <param name="endLocation">The end location</param>
        /// <param name="motionType">The motion type</param>
        public TrajectoryMotionBlock(TrajectoryLocation startLocation, TrajectoryLocation endLocation, TrajectoryMotionType motionType)
        {
            this.StartLocation = startLocation;
            this.EndLocation = endLocation;
            this.MotionType = motionType;

            // Each block gets its own factor, profile and point containers, so blocks never share
            // mutable state with one another.
            this.SCurveFactors = new();
            this.BlendingFactors = new();
            this.ActualProfile = new("GModule.gpo");
            this.TrajectoryPoints = new();

            // Overlap mode 0 with criteria 0.0 is the starting state until the planner sets
            // blending.
            this.OverlapMode = 0;
            this.OverlapCriteria = 0.0;

            // The set point arrays have 12 slots and the cartesian difference and rotation arrays
            // have 10, so code indexing them must stay inside those sizes; the joint arrays and
            // transforms are left null until assigned.
            this.SetPointFinal = new double[12];
            this.SetPointDifferential = new double[12];
            this.SetPointCurrent = new double[12];
            this.PlanDirectionOfTravelStart = new double[3];
            this.PlanDirectionOfTravelEnd = new double[3];
            this.PlanCartesianDifference = new double[10];
            this.R6_RotationFactors = new double[10];
        }

        /// <summary>
        /// Gets or sets the start location
        /// </summary>
        public TrajectoryLocation StartLocation { get; set; }

        /// <summary>
        /// Gets or sets the end location
        /// </summary>
        public TrajectoryLocation EndLocation { get; set; }

        /// <summary>
        /// Gets or sets the motion type
        /// </summary>
        public TrajectoryMotionType MotionType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the cartesian points could not be calculated
        /// </summary>
        public bool CantCP { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the plan does not have a null profile
        /// </summary>
        public bool NoNull { get; set; }

        /// <summary>
        /// Gets or sets the in range value
        /// </summary>
        public double InRange { get; set; }

        /// <summary>
        /// Gets or sets the array of joint values for the retry move
        /// </summary>
        public double[] RetryJointFinal { get; set; }

        /// <summary>
        /// Gets or sets the array of joint values for the actual move
        /// </summary>
        public double[] ActualJointFinal { get; set; }

        /// <summary>
        /// Gets or sets the array of joint values for the plan joint difference
        /// </summary>
        public double[] PlanJointDifference { get; set; }

        /// <summary>
        /// Gets or sets the array of joint values for the actual joint origin
        /// </summary>
        public double[] ActualJointOrigin { get; set; }

        /// <summary>
        /// Gets or sets the transform for the retry final
        /// </summary>
        public GplTransform RetryTransformFinal { get; set; }

        /// <summary>
        /// Gets or sets the configuration for the retry final
        /// </summary>
        public int RetryConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the transform for the actual transform final
        /// </summary>
        public GplTransform ActualTransformFinal { get; set; }

        /// <summary>
        /// Gets or sets the configuration for the actual final
        /// </summary>
        public int ActualConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the transform for the actual orgin transform 
        /// </summary>
        public GplTransform ActualTransformOrigin { get; set; }

        /// <summary>
        /// Gets or sets the configuration for the actual orgin transform
        /// </summary>
        public int ActualTransformOriginConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the array of set points for the final
        /// </summary>
        public double[] SetPointFinal { get; set; }

        /// <summary>
        /// Gets or sets the array of set points for the differential
        /// </summary>
        public double[] SetPointDifferential { get; set; }

        /// <summary>
        /// Gets or sets the array of set points for the current
        /// </summary>
        public double[] SetPointCurrent { get; set; }

        /// <summary>
        /// Gets or sets the PLan XYZ distance
        /// </summary>
        public double PLanXYZDistance { get; set; }

        /// <summary>
        /// Gets or sets the array of direction of travel at the start of the plan
        /// </summary>
        public double[] PlanDirectionOfTravelStart { get; set; }

        /// <summary>
        /// Gets or sets the array of direction of travel at the end of the plan
        /// </summary>
        public double[] PlanDirectionOfTravelEnd { get; set; }

        /// <summary>
        /// Gets or sets the array of cartesian differences for the plan
        /// </summary>
        public double[] PlanCartesianDifference { get; set; }

        /// <summary>
        /// Gets or sets the t1 phase
        /// </summary>
        public double T1 { get; set; }

        /// <summary>
        /// Gets or sets the t2 phase
        /// </summary>
        public double T2 { get; set; }

        /// <summary>
        /// Gets or sets the t4 phase
        /// </summary>
        public double T4 { get; set; }

        /// <summary>
        /// Gets or sets the t5 phase
        /// </summary>
        public double T5 { get; set; }

        /// <summary>
        /// Gets or sets the t6 phase
        /// </summary>
        public double T6 { get; set; }
        
        /// <summary>
        /// Gets the motion factors
        /// </summary>
        public SCurveFactors SCurveFactors { get; private set; }

        /// <summary>
        /// Gets or sets the blending factors
        /// </summary>
        public BlendingFactors BlendingFactors { get; set; }
        
        /// <summary>
        /// Gets or sets the profile data for this plan
        /// </summary>
        public ProfileData ActualProfile { get; set; }

        /// <summary>
        /// Gets or sets the array of rotation factors
        /// </summary>
        public double[] R6_RotationFactors { get; set; }

        /// <summary>
        /// Gets or sets the overlap mode
        /// </summary>
        public int OverlapMode { get; set; }

        /// <summary>
        /// Gets or sets the overlap criteria
        /// </summary>
        public double OverlapCriteria { get; set; }

        /// <summary>
        /// Gets or sets the transition time
        /// </summary>
        public double TransitionTime { get; set; }

        /// <summary>
        /// Gets the list of trajectory points
        /// </summary>
        public List<TrajectoryPoint> TrajectoryPoints { get; private set; }
    }
    
    /// <summary>
    /// Class to hold the generated plan for the motion
    /// </summary>
    public class TrajectoryPlan
    {
        /// <summary>
        /// Gets a value indicating whether the plan is valid
        /// </summary>
        public bool IsValid => this.Status == TrajectoryGeneratorStatus.Success;

        /// <summary>
        /// Gets or sets a <see cref="TrajectoryGeneratorStatus"/> to represent the status of the generator
        /// </summary>
        public TrajectoryGeneratorStatus Status { get; set; }
        
        /// <summary>
        /// Gets or sets the list of trajectory points if the generation of the plan was successful.
        /// </summary>
        public List<TrajectoryPoint> TrajectoryPoints { get; private set; }

        /// <summary>
        /// Gets or sets the calculation time in seconds that the generator took to produce this plan
        /// </summary>
        public double CalculationTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryPlan"/> class
        /// </summary>
        public TrajectoryPlan()
        {
            // A new plan counts as valid and holds an empty point list until the generator records
            // a failure status.
            TrajectoryPoints = new();
            Status = TrajectoryGeneratorStatus.Success;
        }
    }

    /// <summary>
    /// Represents a point on a trajectory
    /// </summary>
    public class TrajectoryPoint
    {
        /// <summary>
        /// Gets or sets the motion segment index for this trajectory point
        /// </summary>
        public int MotionSegment { get; set; }

        /// <summary>
        /// Gets or sets the joint position for this point
        /// </summary>
        public GplJointPosition JointPosition { get; set; }

        /// <summary>
        /// Gets or sets the cartesian position for this point
        /// </summary>
        public GplTransform CartesianPosition { get; set; }

        /// <summary>
        /// Gets or sets the offset position for this point
        /// </summary>
        public GplTransform Offset { get; set; }

        /// <summary>
        /// Gets or sets the trajectory state
        /// </summary>
        public TrajectoryStates TrajectoryState { get; set; }

        /// <summary>
        /// Gets the phase for this point (B=beginning, N=inflection, F=final)
        /// </summary>
        public SCurvePhases Phase { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TrajectoryPoint"/> class
        /// </summary>
        /// <param name="trajectoryState">The trajectory state</param>
        /// <param name="phase">The phase</param>
        /// <param name="motionSegment">The motion segement</param>
        public TrajectoryPoint(TrajectoryStates trajectoryState, SCurvePhases phase, int motionSegment)
        {
            // The phase can only be given here, so it stays fixed for the life of the point; the
            // joint, cartesian and offset positions start null.
            TrajectoryState = trajectoryState;
            Phase = phase;
            MotionSegment = motionSegment;
        }

        /// <summary>
        /// Returns a string that represents this instance
        /// </summary>
        /// <returns>A string that represents this instance</returns>
        public override string ToString() => $"{Phase} {JointPosition}";
    }
}
