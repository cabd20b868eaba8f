/*
 * Turns a list of robot locations into time-sampled trajectory points, with one motion block for
 * each pair of neighbouring locations. Generate validates the input and fills in missing
 * configurations. It then walks the blocks with a one-block lookahead: each block is initialized
 * (range and configuration checks, speed scaling, distances, phase times, S-curve factors), and
 * its blend timing is worked out against the next block. A small state machine then steps through
 * the acceleration, constant velocity, deceleration and transition phases, one tick at a time.
 * Each step turns elapsed time into a factor through AccelFactor or DecelFactor and passes it to
 * the interpolation helper; AddCurrentPosition then records the block's set point.
 * TrajectoryParameters.ReferencePosition is shared state: recorded samples update it and later
 * inverse kinematics starts from it, so the order in which blocks are initialized and sampled
 * affects the solutions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers.Trajectory
{

	/// <summary>
	/// Per-call results live in the returned plan and in the motion blocks. The passed
	/// TrajectoryParameters is written too (axis counts, ReferencePosition and resolved location
	/// configurations), so calls that share one parameters object affect each other.
	/// </summary>
	public class TrajectoryGenerator : ITrajectoryGenerator
	{

		#region private

		private readonly IKinematicService kinematicService;
		/// <summary>
		/// Receives every factor the phase handlers produce: Interpolate for a single block, and
		/// Blend while one block hands over to the next.
		/// </summary>
		private readonly InterpolationHelper interpolationHelper;

		#endregion

		#region public

		public TrajectoryGenerator(IKinematicService kinematicService)
		{
			this.kinematicService = kinematicService;
			interpolationHelper = new InterpolationHelper(kinematicService);
		}

		/// <summary>
		/// Returns a plan in every case. When a check fails, the plan comes back early with its
		/// Status set and no points. Otherwise it holds all sampled points, their offsets and the
		/// calculation time in milliseconds.
		/// </summary>
		public TrajectoryPlan Generate(TrajectoryParameters parameters)
		{

			// Timer is used to measure the time required to calculate the plan
			Stopwatch timer = Stopwatch.StartNew();

			// Fetch some values from capabilities
			InitializeKinematicParameters(parameters);

			// The axis counts were fetched just above, before validation, so the kinematic service
			// is queried even for a descriptor it then reports as unsupported.
			TrajectoryPlan plan = new TrajectoryPlan();

			// Validate plan
			ValidatePlan(parameters, plan);
			// Once past this check, Locations has at least two entries; the configuration pass
			// reads Locations[0] and the segment loop needs at least one pair.
			if (!plan.IsValid)
			{
				return plan;
			}

			// Resolve all configurations from first to last
			ResolveConfigurations(parameters);

			// List of pre-calulated motion segments
			List<TrajectoryMotionBlock> motionBlocks = new List<TrajectoryMotionBlock>();

			// Motion blocks for later referencing
			TrajectoryMotionBlock previousMotionBlock = null;
			TrajectoryMotionBlock currentMotionBlock = null;
			TrajectoryMotionBlock nextMotionBlock = null;

			// One pass per segment: N locations give N - 1 blocks, and block i runs from location
			// i to location i + 1, so 4 locations give blocks 0 to 1, 1 to 2 and 2 to 3.
			for(var index = 0; index < parameters.Locations.Length - 1; index++)
			{
				// True only on the first pass. On later passes the current block is the lookahead
				// that the previous pass already built and initialized.
				if (currentMotionBlock == null)
				{
					TrajectoryLocation startLocation = parameters.Locations[index];
					TrajectoryLocation endLocation = parameters.Locations[index + 1];
					currentMotionBlock = new TrajectoryMotionBlock(startLocation, endLocation, parameters.MotionType);
					InitializeBlock(parameters, plan, currentMotionBlock, null);
					if (!plan.IsValid)
					{
						return plan;
					}
				}

				// Every block except the last gets a lookahead here. It is initialized before the
				// current block is sampled, so its inverse kinematics starts from
				// ReferencePosition as it stands before this block has any samples, unless the
				// lookahead's own start is a joint location.
				if (index < parameters.Locations.Length - 2)
				{
					TrajectoryLocation startLocation = parameters.Locations[index + 1];
					TrajectoryLocation endLocation = parameters.Locations[index + 2];
					nextMotionBlock = new TrajectoryMotionBlock(startLocation, endLocation, parameters.MotionType);
					InitializeBlock(parameters, plan, nextMotionBlock, currentMotionBlock);
					if (!plan.IsValid)
					{
						return plan;
					}
				}

				// A fresh state for each block, so time restarts at zero on this block's own
				// clock.
				TrajectoryCalculationState state = new TrajectoryCalculationState();

				// Calculate s-curve factors
				if (nextMotionBlock != null)
				{
					// Blending needs CantCP to be false, which only a negative profile InRange
					// gives. CalculateBlendTimes rewrites the lookahead's T1, T2 and T4, which is
					// why both blocks' S-curve factors are rebuilt afterwards.
					if (!currentMotionBlock.CantCP)
						CalculateBlendTimes(parameters, currentMotionBlock, nextMotionBlock);
					// Rebuilding the current block's factors leaves them unchanged: its one-tick
					// and MinimumMoveTime padding was applied earlier, and its own times have not
					// changed since.
					CalculateSCurveFactors(parameters, currentMotionBlock);
					CalculateSCurveFactors(parameters, nextMotionBlock);
				}

				// Calculate trajectory points for this move
				if (previousMotionBlock == null || previousMotionBlock.CantCP)
				{
					// Start from rest when no blend came in: this is the first block, or its
					// previous block stops fully (CantCP).
					state.CurrentState = TrajectoryStates.Acceleration;
				}
				else
				{
					// The previous block's transition phase already drove this block's
					// acceleration through AccelFactor and Blend, so sampling resumes in the
					// cruise phase at T123, where acceleration ends.
					state.CurrentState = TrajectoryStates.ConstantVelocity;
					state.TrajectoryTime = currentMotionBlock.SCurveFactors.T123;
				}

				// Holds the phase from before each handler runs, so a phase switch can be told
				// apart from an ordinary sampling step.
				TrajectoryStates lastState = state.CurrentState;

				// Deceleration and Transition end a block by setting Idle; until the state reports
				// completion, each pass runs one handler.
				while (!state.IsComplete)
				{
					switch (state.CurrentState)
					{
						case TrajectoryStates.Acceleration:
							ProcessAccelerationPhase(parameters, plan, currentMotionBlock, state);
							break;
						case TrajectoryStates.ConstantVelocity:
							ProcessConstantVelocityPhase(parameters, plan, currentMotionBlock, nextMotionBlock, state);
							break;
						case TrajectoryStates.Deceleration:
							ProcessDecelerationPhase(parameters, plan, currentMotionBlock, nextMotionBlock, state);
							break;
						case TrajectoryStates.Transition:
							ProcessTransitionPhase(parameters, plan, currentMotionBlock, nextMotionBlock, state);
							break;
						default:
							break;
					}

					// A handler that switches state does not interpolate, so no point is stored
					// and time is not advanced; the new phase handles the same time on the next
					// pass. For example, at time T123 the acceleration handler switches to
					// ConstantVelocity, and the cruise handler then samples T123.
					if (lastState == state.CurrentState)
					{
						// Add interpolation values to output collection
						AddCurrentPosition(parameters, currentMotionBlock, state.CurrentState, state.CurrentSCurvePhase, index);

						// Increment trajectory time by a single tick
						state.TrajectoryTime += parameters.TrajectoryTick;
					}

					lastState = state.CurrentState;

				}

				// Update overall plan based on the current motion block
				motionBlocks.Add(currentMotionBlock);

				// Swap to next motion block
				previousMotionBlock = currentMotionBlock;
				// The lookahead becomes the current block, with its times and TransitionTime
				// already set. After the last pass both references are null and the loop ends.
				currentMotionBlock = nextMotionBlock;
				nextMotionBlock = null;

			}

			// Update overall plan based on all motion blocks
			foreach (TrajectoryMotionBlock motionBock in motionBlocks)
			{
				// Points are gathered per block during sampling and joined into the plan only
				// here, in block order.
				plan.TrajectoryPoints.AddRange(motionBock.TrajectoryPoints);
			}

			//// Adjust this curve to accommodate the required selected work frame offset
			if (plan.TrajectoryPoints.Any())
			{
				// Get the initial position of the motion controller
				GplTransform initialPosition = plan.TrajectoryPoints.First().CartesianPosition;
				// Each offset combines the negated first sampled pose with the point's own pose
				// through the GplTransform operators, so every offset is anchored to the plan's
				// first point.
				for (int index = 0; index < plan.TrajectoryPoints.Count; index++)
				{
					plan.TrajectoryPoints[index].Offset = -initialPosition * plan.TrajectoryPoints[index].CartesianPosition;
				}
			}

			timer.Stop();
			// Recorded only on this successful path; the early returns leave CalculationTime as
			// the plan was constructed.
			plan.CalculationTime = timer.ElapsedMilliseconds;

			return plan;

		}

		/// <summary>
		/// Runs the steps in a fixed order. Speeds come first because InitializePlanningData reads
		/// ActualProfile.InRange. Planning data comes before planning parameters because the
		/// distances use ActualTransformOrigin and ActualTransformFinal. Phase times come last,
		/// from the prepared block. The method stops at the first step that leaves the plan
		/// invalid.
		/// </summary>
		private void InitializeBlock(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock previousMotionBlock)
		{
			// Reset reference position when we have a joint start point (treat every start as the start of a new move)
			if (!motionBlock.StartLocation.IsCartesian)
			{
				// A joint-defined start replaces the inverse kinematics seed, so Cartesian targets
				// from this point on are solved near these joints.
				parameters.ReferencePosition = motionBlock.StartLocation.JointPosition;
			}

			// Assign profile speeds to local variable - this way they can be changed if 
			// required to applly the required acceleration/deceleration constraints
			InitializeMotionSpeeds(parameters, motionBlock);

			// Initialize planning data (reverse planning)
			InitializePlanningData(parameters, plan, motionBlock, previousMotionBlock);
			if (!plan.IsValid)
			{
				return;
			}

			// Calculate planning parameters
			CalculatePlanningParameters(parameters, plan, motionBlock, previousMotionBlock);
			if (!plan.IsValid)
			{
				return;
			}

			// Calculate t1 - t7 for 3, 5 or 7 part trapazoids
			CalculateMotionTimes(parameters, motionBlock);

		}

		#endregion

		#region private

		/// <summary>
		/// Sets Status only on failure. The kinematic model is checked first, so an unsupported
		/// descriptor is reported even when there are also too few locations.
		/// </summary>
		private void ValidatePlan(TrajectoryParameters parameters, TrajectoryPlan plan)
		{
			// Validate some values passed in
			if (!kinematicService.IsSupported(parameters.Descriptor))
			{
				plan.Status = TrajectoryGeneratorStatus.InvalidKinematicModel;
				return;
			}
			if (parameters.Locations.Length < 2)
			{
				plan.Status = TrajectoryGeneratorStatus.TooFewLocationsToCalculateTrajectory;
				return;
			}
		}

		/// <summary>
		/// Iterate through all locations and ensure there is a valid configuration value - configuration is used 
		/// to guide the solution that the robot follows and is especially important when configuration changes
		/// result in popping between a left/right solution
		/// 
		///  For Cartesian points that have a zero configuration - the previous configuration is used - this is because
		///  Cartesian points only contain forward kinematics data and not inverse kinematics. Forward kinematics 
		///  data cannot be solved uniquely.
		///  </summary>
		/// <param name="parameters"></param>
		private void ResolveConfigurations(TrajectoryParameters parameters)
		{

			// Seeds the running configuration from the first location. If that location is
			// Cartesian with configuration 0, the seed is 0, so leading zero-configuration
			// Cartesian points stay 0, and GetJointAngles later derives their configuration from
			// ReferencePosition.
			TrajectoryLocation previousLocation = parameters.Locations[0];
			int previousConfiguration = GetConfiguration(parameters, previousLocation);

			// Resolve from first to last
			foreach (TrajectoryLocation currentLocation in parameters.Locations)
			{
				// Writes into the caller's locations. Example: a joint location whose joints give
				// configuration 5, followed by Cartesian locations with 0, 3 and 0, leaves those
				// three as 5, 3 and 3.
				if (currentLocation.IsCartesian)
				{
					if (currentLocation.Configuration == 0)
					{
						currentLocation.Configuration = previousConfiguration;
					}
					else
					{
						previousConfiguration = currentLocation.Configuration;
					}
				}
				else
				{
					// For joint locations GetConfiguration uses this location's own joints.
					previousConfiguration = GetConfiguration(parameters, currentLocation);
				}
			}

		}

		/// <summary>
		/// Records the block's SetPointCurrent as a joint point plus its forward-kinematics pose,
		/// tagged with the phase and segment index. It then makes that point the new
		/// ReferencePosition, so the next inverse kinematics solve starts from the latest sample.
		/// </summary>
		private void AddCurrentPosition(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock, TrajectoryStates trajectoryGeneratorState, SCurvePhases sCurvePhase, int motionSegment)
		{

			// Obtain current position
			double[] position = motionBlock.SetPointCurrent.ToArray();

			TrajectoryPoint entry = new TrajectoryPoint(trajectoryGeneratorState, sCurvePhase, motionSegment);
			entry.JointPosition = new GplJointPosition(position);
			// Uses the same base and tool transforms as the inverse kinematics calls, so the joint
			// entry and the Cartesian entry describe the same sample.
			entry.CartesianPosition = kinematicService.ForwardKinematics(parameters.Descriptor, parameters.BaseTransform, parameters.ToolTransform, position);

			// Add this point to the trajectory
			motionBlock.TrajectoryPoints.Add(entry);

			// Assign reference position
			parameters.ReferencePosition = entry.JointPosition;
		}

		/// <summary>
		/// Caches the descriptor's Cartesian axis counts in the parameters;
		/// CalculatePlanningParameters and CalculateMotionTimes split the axes by these counts.
		/// </summary>
		private void InitializeKinematicParameters(TrajectoryParameters parameters)
		{

			// Determine number of cartesian/un-coupled axes
			int numberOfCartesianAxes;
			int numberOfIndependentCartesianAxes;
			int numberOfCartesianDegreesOfFreedom;
			kinematicService.GetCartesianAxisDetails(parameters.Descriptor, out numberOfCartesianAxes, out numberOfIndependentCartesianAxes, out numberOfCartesianDegreesOfFreedom);
			parameters.NumberOfCartesianAxes = numberOfCartesianAxes;
			parameters.NumberOfIndependentCartesianAxes = numberOfIndependentCartesianAxes;
			parameters.NumberOfCartesianDegreesOfFreedom = numberOfCartesianDegreesOfFreedom;

		}

		private void CalculatePlanningParameters(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock previousMotionBlock)
		{
			double[] actualTransformFinal, actualTransformOrigin, setPointFinal, setPointDifferential, directionOfTravelStart, directionOfTravelEnd;
			double value;

			if (parameters.MotionType == TrajectoryMotionType.Joint)
			{
				// A joint block gets -1 as its distance; the overlap formula in
				// CalculateBlendTimes reads this value only when both blocks are Cartesian.
				motionBlock.PLanXYZDistance = -1;
			}
			else
			{
				// Plan interpolation for rotary axes
				if (kinematicService.PlanRotaryInterpolation(parameters.Descriptor, parameters.BaseTransform, parameters.ToolTransform, motionBlock, previousMotionBlock) != 0)
				{
					// A failure here only sets Status. The distances below are still filled in,
					// and InitializeBlock stops after this method returns.
					plan.Status = TrajectoryGeneratorStatus.UnableToCalculateInterpolationFactors;
				}

				actualTransformFinal = motionBlock.ActualTransformFinal.ToArray();
				actualTransformOrigin = motionBlock.ActualTransformOrigin.ToArray();

				int index0 = 0;
				double distanceSquared = 0.0;

				// These locals are the block's own arrays, so writing through them fills the
				// motion block directly.
				setPointFinal = motionBlock.SetPointFinal;
				setPointDifferential = motionBlock.SetPointDifferential;
				directionOfTravelStart = motionBlock.PlanDirectionOfTravelStart;
				directionOfTravelEnd = motionBlock.PlanDirectionOfTravelEnd;

				// Only the first three components are used. Example: origin (0, 0, 0) and final
				// (3, 4, 0) give differential (-3, -4, 0), both directions (3, 4, 0) (not
				// normalized) and a distance of 5.
				for (int index1 = 0; index1 < 3; ++index1)
				{
					value = actualTransformFinal[index1];
					setPointFinal[index1] = value;
					double distance = actualTransformOrigin[index1] - value;
					setPointDifferential[index1] = distance;
					directionOfTravelEnd[index1] = directionOfTravelStart[index1] = -distance;
					distanceSquared += distance * distance;
				}
				index0 = 0;

				double[] planCartesianDifference = motionBlock.PlanCartesianDifference;
				value = Math.Sqrt(distanceSquared);
				// Slot 0 holds the straight-line XYZ length instead of a per-axis difference;
				// CalculateMotionTimes times it as one degree of freedom.
				planCartesianDifference[index0] = value;
				motionBlock.PLanXYZDistance = value;

				// Slots 1 to NumberOfCartesianAxes - 1 copy SetPointDifferential at the same
				// index, which matches the coupled and independent ranges that
				// CalculateMotionTimes times from index 1.
				for (int index2 = 1; index2 < parameters.NumberOfCartesianAxes; ++index2)
				{
					planCartesianDifference[index2] = setPointDifferential[index2];
				}
			}
		}

		/// <summary>
		/// Initialize all values used in the calculation of an individual motion block and ensure that the move is within
		/// machine limits.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="plan"></param>
		/// <param name="motionBlock"></param>
		private void InitializePlanningData(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock previousMotionBlock)
		{

			// Obtain start/end locations
			TrajectoryLocation startLocation = motionBlock.StartLocation;
			TrajectoryLocation endLocation = motionBlock.EndLocation;

			// The end is checked before the start. For Cartesian locations both checks solve
			// inverse kinematics from ReferencePosition, and a location that cannot be solved
			// counts as out of range.
			if (!IsInRange(parameters, endLocation))
			{
				plan.Status = TrajectoryGeneratorStatus.PointNotInRange;
				return;
			}

			if (!IsInRange(parameters, startLocation))
			{
				plan.Status = TrajectoryGeneratorStatus.PointNotInRange;
				return;
			}

			// ValidateConfiguration sets Status itself only when its final solve fails; its
			// GetJointAngles failure path does not set it, so the status is set here as well.
			if (!ValidateConfiguration(parameters, plan, motionBlock, previousMotionBlock)) 
			{
				plan.Status = TrajectoryGeneratorStatus.InvalidConfiguration;
				return;
			}

			// These values are required to be passed in as angles rather than positions
			double[] originRealAngles, finalRealAngles;

			GetJointAngles(parameters, startLocation, false, out originRealAngles);
			// Only the end angles pass true, so a Straight profile solves the end with
			// PlanCarteisan while the start uses no solution mode.
			GetJointAngles(parameters, endLocation, true, out finalRealAngles);

			// The arrays are sized from the solved end angles, but they are filled up to
			// Descriptor.JointCount, so the solution must have at least that many entries.
			int jointCount = finalRealAngles.Length;

			motionBlock.RetryJointFinal = new double[jointCount];
			motionBlock.ActualJointFinal = new double[jointCount];
			motionBlock.ActualJointOrigin = new double[jointCount];
			motionBlock.PlanJointDifference = new double[jointCount];

			// Calculate joint positions
			for (int index = 0; index < parameters.Descriptor.JointCount; index++)
			{
				motionBlock.RetryJointFinal[index] = finalRealAngles[index];
				motionBlock.ActualJointFinal[index] = finalRealAngles[index];
				motionBlock.ActualJointOrigin[index] = originRealAngles[index];
				// Origin minus final: a joint going from 10 to 40 gives -30. CalculateBlendTimes
				// compares the signs of these differences between neighbouring blocks.
				motionBlock.PlanJointDifference[index] = originRealAngles[index] - finalRealAngles[index];
			}

			// The Retry and Actual end values start out identical, both taken from the end
			// location.
			motionBlock.RetryTransformFinal = GetTransform(parameters, endLocation);
			motionBlock.RetryConfiguration = GetConfiguration(parameters, endLocation);

			motionBlock.ActualTransformFinal = GetTransform(parameters, endLocation);
			motionBlock.ActualConfiguration = GetConfiguration(parameters, endLocation);

			motionBlock.ActualTransformOrigin = GetTransform(parameters, startLocation);
			motionBlock.ActualTransformOriginConfiguration = GetConfiguration(parameters, startLocation);

			// The sign of the profile InRange selects the behaviour. For example, -50 gives NoNull
			// true, CantCP false and InRange -0.5, which allows blending; 0 sets both flags; and
			// 20 gives CantCP true, a full stop.
			motionBlock.NoNull = motionBlock.ActualProfile.InRange <= 0.0;
			motionBlock.CantCP = motionBlock.ActualProfile.InRange >= 0.0;
			motionBlock.InRange = motionBlock.ActualProfile.InRange * 0.01;

		}

		/// <summary>
		/// Turns percentages into fractions: Speed 50 becomes 0.5. Speed, Accel and Decel are
		/// floored at 0.0001, which keeps the later 1 / acceleration limit in CalculateBlendTimes
		/// finite; Speed2 is only kept non-negative.
		/// </summary>
		private void InitializeMotionSpeeds(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock)
		{

			// Assign profile speeds to local variable - this way they can be changed if 
			// required to applly the required acceleration/deceleration constraints
			motionBlock.ActualProfile.Update(parameters.Profile);

			// Initialize speed data from parameters
			motionBlock.ActualProfile.Speed = (float)Math.Max(parameters.Profile.Speed / 100.0, 0.0001);
			motionBlock.ActualProfile.Speed2 = (float)Math.Max(parameters.Profile.Speed2 / 100.0, 0.0000);

			// Apply acceleration/deceleration constraints
			var maxAcceleration = parameters.Descriptor.CoupleAccelerationDecelerationToSpeedFactor / 100.0;
			// Coupling limits acceleration by the slower of speed and the coupling factor.
			// Example: Speed 50, coupling 80 and Accel 100 give minimumSpeed 0.5 and Accel 0.5,
			// and AccelRamp is multiplied by 0.5 as well.
			if (maxAcceleration != 0.0)
			{
				double minimumSpeed = Math.Min(motionBlock.ActualProfile.Speed, maxAcceleration);
				float factor;
				// Cap the acceleration
				factor = (float)Math.Max(minimumSpeed * (parameters.Profile.Accel / 100.0), 0.0001);
				motionBlock.ActualProfile.Accel = factor;
				motionBlock.ActualProfile.AccelRamp = factor * parameters.Profile.AccelRamp;
				// Cap the deceleration 
				factor = (float)Math.Max(minimumSpeed * (parameters.Profile.Decel / 100.0), 0.0001);
				motionBlock.ActualProfile.Decel = factor;
				motionBlock.ActualProfile.DecelRamp = factor * parameters.Profile.DecelRamp;
			}
			else
			{
				// No speed coupling
				motionBlock.ActualProfile.Accel = (float)Math.Max(parameters.Profile.Accel / 100.0, 0.0001);
				// Without coupling, the ramps are copied unchanged instead of being scaled.
				motionBlock.ActualProfile.Decel = (float)Math.Max(parameters.Profile.Decel / 100.0, 0.0001);
				motionBlock.ActualProfile.AccelRamp = parameters.Profile.AccelRamp;
				motionBlock.ActualProfile.DecelRamp = parameters.Profile.DecelRamp;
			}
		}

		/// <summary>
		/// Times the block in slices of degrees of freedom. For Cartesian motion the slices are the
		/// XYZ distance at slot 0, then the coupled axes, then the independent axes; joint motion
		/// is one slice covering every joint. S-curve factors are built from the result.
		/// </summary>
		private void CalculateMotionTimes(TrajectoryParameters parameters, TrajectoryMotionBlock currentMotionBlock)
		{

			if (parameters.MotionType != TrajectoryMotionType.Joint)
			{

				// Cartesian distance
				CalculateSingleTime(parameters, currentMotionBlock, 0, 1);

				// Cartesian/coupled axes
				int numberOfCoupledAxes = parameters.NumberOfCartesianAxes - 1 - parameters.NumberOfIndependentCartesianAxes;
				// Example: 6 Cartesian axes with 2 independent give 3 coupled axes at slots 1 to 3
				// and independent axes at slots 4 and 5.
				if (numberOfCoupledAxes > 0)
				{
					CalculateSingleTime(parameters, currentMotionBlock, 1, numberOfCoupledAxes);
				}

				// Cartesian/independent axes
				if (parameters.NumberOfIndependentCartesianAxes > 0)
				{
					CalculateSingleTime(parameters, currentMotionBlock, 1 + numberOfCoupledAxes, parameters.NumberOfIndependentCartesianAxes);
				}

			}
			else
			{

				// Joint motion
				CalculateSingleTime(parameters, currentMotionBlock, 0, parameters.Descriptor.JointCount);
			}

			// Built here from the raw times; Generate rebuilds these factors after blend times
			// change T1, T2 and T4.
			CalculateSCurveFactors(parameters, currentMotionBlock);

		}

		/// <summary>
		/// Sets when the current block hands over to the next block (TransitionTime, on the current
		/// block's clock) and stretches the next block's acceleration to match. It reads the
		/// current block's S-curve factors, so those must already be built.
		/// </summary>
		private void CalculateBlendTimes(TrajectoryParameters parameters, TrajectoryMotionBlock currentMotionBlock, TrajectoryMotionBlock nextMotionBlock)
		{

			double TCY35, new_time10, SCY13n, SCY13y, initialSCY13y, Vdd, left, right, new_time1, new_time7,
				tctol0, tctol1, tctol3, tctol4, dot, blendTime;

			// Holds the next block's T1 + T2 for Cartesian motion and 0 for joint motion; the
			// joint-limit check below compares it with the same sum.
			if (nextMotionBlock.MotionType != TrajectoryMotionType.Joint)
			{
				new_time10 = nextMotionBlock.T2 + nextMotionBlock.T1;
			}
			else
			{
				new_time10 = 0.0;
			}

			// OverlapMode 1 sets the handover from a percentage of the next move's duration; any
			// other mode blends on time and distance.
			if (currentMotionBlock.OverlapMode != 1)
			{

				// SCY13n is the current block's deceleration time (T567), and SCY13y is the next
				// block's acceleration time (2 * T1 + T2, the same as its T123). Either one may be
				// lengthened below.
				SCY13n = currentMotionBlock.SCurveFactors.T567;
				SCY13y = initialSCY13y = 2.0 * nextMotionBlock.T1 + nextMotionBlock.T2;

				// maximum time extensions allowed
				Vdd = SCY13n + 2.0 * currentMotionBlock.T4;
				// The extension caps are the current block's deceleration plus twice its cruise,
				// and the next block's acceleration plus twice its cruise.
				right = SCY13y + 2.0 * nextMotionBlock.T4;
				// Has the same form as twice the K21 factor from CalculateSCurveFactors, built
				// from the next block's raw times, because right + T6 + 2 * T5 equals that block's
				// TT + T4.
				tctol0 =
					2.0 /
					((nextMotionBlock.T1 + nextMotionBlock.T2) *
					(right + nextMotionBlock.T6 + 2.0 * nextMotionBlock.T5));
				// The current block's counterpart of tctol0. Each factor is scaled inversely
				// whenever its duration changes, so duration times factor stays constant.
				new_time7 = 2.0 * currentMotionBlock.SCurveFactors.K61;

				// limit the time extensions
				Vdd = Math.Min(Vdd, SCY13n + SCY13y);
				// Keeps the next block's cap between its unextended acceleration time and Vdd.
				right = Math.Max(Math.Min(right, Vdd), SCY13y);

				// check for straight line operation
				if (nextMotionBlock.MotionType != TrajectoryMotionType.Joint &&
					currentMotionBlock.MotionType != TrajectoryMotionType.Joint)
				{
					
					// dot(start dir, last dir)
					double[] speDir = currentMotionBlock.PlanDirectionOfTravelEnd;
					// Both directions are the unnormalized origin-to-target vectors from
					// CalculatePlanningParameters.
					double[] sptDir = nextMotionBlock.PlanDirectionOfTravelStart;

					// When overlap mode is set the result is the true cosine of the turn angle;
					// otherwise it is the raw dot product of the two vectors.
					if (nextMotionBlock.OverlapMode != 0)
					{
						TCY35 = dSQR(speDir[0]);
						left = dSQR(sptDir[0]);
						dot = speDir[0] * sptDir[0];

						TCY35 = TCY35 + dSQR(speDir[1]);
						left = left + dSQR(sptDir[1]);
						dot = dot + speDir[1] * sptDir[1];

						TCY35 = TCY35 + dSQR(speDir[2]);
						left = left + dSQR(sptDir[2]);
						dot = dot + speDir[2] * sptDir[2];

						// dot=(dot/sqrt(mag)/sqrt(mag)
						dot = dot / Math.Sqrt(TCY35 * left);
					}
					else
					{
						dot = speDir[0] * sptDir[0];
						dot = dot + speDir[1] * sptDir[1];
						dot = dot + speDir[2] * sptDir[2];
					}
				}
				else
				{
					// Any joint block counts as a full reversal and turns off the distance-based
					// overlap.
					dot = -1.0;
					nextMotionBlock.OverlapMode = 0;
				}
				new_time1 = 0.0;

				// calculate the blend time from the overlap distance if requested
				for (int index0 = 0; index0 < 2; ++index0)
				{
					// Up to two tries: the first with the original durations, the second after the
					// shorter duration has been extended in the first pass.
					if (nextMotionBlock.OverlapMode != 0)
					{
						// tctol1 is the squared sine of the turn; tctol4 and tctol3 are the two
						// blocks' distances scaled by their factors. The overlap time new_time1
						// grows with the square root of OverlapCriteria.
						tctol1 = (1.0 - dSQR(dot));
						tctol4 = new_time7 * currentMotionBlock.PLanXYZDistance;
						tctol3 = tctol0 * nextMotionBlock.PLanXYZDistance;
						left =
							Math.Sqrt(
								dSQR((tctol3 - tctol4 * dot)) +
									dSQR(tctol4) * tctol1);
						if (left > 1E-12) 
						{
							new_time1 = (tctol3 + tctol4) * 
								Math.Sqrt(2.0 * nextMotionBlock.OverlapCriteria / (tctol3 * tctol4 * left));
							// The overlap time is used only if it fits inside both the next
							// block's acceleration and the current block's deceleration. The
							// handover then starts new_time1 before the current block ends.
							if (new_time1 <= SCY13y && new_time1 <= SCY13n)
							{
								currentMotionBlock.TransitionTime = currentMotionBlock.SCurveFactors.TT - new_time1;
								nextMotionBlock.T4 = (double)(nextMotionBlock.T4 - 0.5 * (SCY13y - initialSCY13y));
								SCY13y = SCY13y / initialSCY13y;
								nextMotionBlock.T1 = nextMotionBlock.T1 * SCY13y;
								nextMotionBlock.T2 = nextMotionBlock.T2 * SCY13y;
								return;
							}
						}
						else
						{
							// A near-zero geometry term cannot give an overlap time, so the
							// time-based blend is used instead.
							nextMotionBlock.OverlapMode = 0;
						}
					}
					// Only on the first pass, the shorter duration is extended toward the longer
					// one within its cap. Example: SCY13n 0.2, SCY13y 0.3 and Vdd 0.4 make SCY13n
					// 0.3 and multiply new_time7 by 0.2 / 0.3.
					if (index0 == 0)
					{
						// extend the blend based on acceleration constraints
						if (SCY13y >= SCY13n)
						{
							new_time7 = (double)(new_time7 * SCY13n);
							SCY13n = Math.Min(SCY13y, Vdd);
							new_time7 = (double)(new_time7 / SCY13n);
						}
						else
						{
							tctol0 = (double)(tctol0 * SCY13y);
							SCY13y = Math.Min(SCY13n, right);
							tctol0 = (double)(tctol0 / SCY13y);
						}
					}
				}

				// limit the time extensions to the overlap time
				if (nextMotionBlock.OverlapMode != 0)
				{
					// An overlap time that did not fit still bounds how far either duration may be
					// extended; overlap mode is then cleared.
					Vdd = Math.Min(Vdd, (double)(new_time1 * Math.Sqrt(new_time1 / SCY13n)));
					right = Math.Min(right, (double)(new_time1 * Math.Sqrt(new_time1 / SCY13y)));
					nextMotionBlock.OverlapMode = 0;
				}

				// check the joint acceleration limits
				if (!(dot >= 0.0) || !(new_time10 >= nextMotionBlock.T1 + nextMotionBlock.T2))
				{
					// The check runs when dot is negative or NaN, or when a joint-motion next
					// block has a nonzero T1 + T2. The larger of the two profile limits is used,
					// and it is never zero because of the 0.0001 floors.
					double accelerationLimit = Math.Max((double)currentMotionBlock.ActualProfile.Decel, (double)nextMotionBlock.ActualProfile.Accel);
					double inverseAccelerationLimit = 1.0 / accelerationLimit;
					double[] currentJointDifference = currentMotionBlock.PlanJointDifference;
					double[] nextJointDifference = nextMotionBlock.PlanJointDifference;
					for (int index1 = 0; index1 < parameters.Descriptor.JointCount; ++index1)
					{
						double currentDifference = currentJointDifference[index1];
						double nextDifference = nextJointDifference[index1];
						// Only joints that reverse direction between the blocks are checked; a
						// joint going +30 then -10 is checked.
						if (!(currentDifference * nextDifference >= 0.0))
						{
							double maxJointAcceleration = parameters.Descriptor.JointMaxAccelerations[index1];
							// A joint with no configured maximum uses a fixed large multiplier
							// instead of dividing by zero.
							double inverseMaxJointAcceleration = maxJointAcceleration != 0.0 ? 1.0 / maxJointAcceleration : 1000000.0;
							double requiredAcceleration = (Math.Abs(currentDifference * new_time7) +
								Math.Abs(nextDifference * tctol0)) * inverseMaxJointAcceleration;
							if (!(requiredAcceleration <= accelerationLimit))
							{
								// Both durations are lengthened by the overshoot, within their
								// caps. Example: required 1.5, limit 1.0, SCY13y 0.3 and right 0.6
								// make SCY13y 0.45 and multiply tctol0 by 0.3 / 0.45. Checking
								// stops once the next block's cap is reached.
								tctol0 = tctol0 * SCY13y;
								SCY13y = Math.Min(SCY13y * requiredAcceleration * inverseAccelerationLimit, right);
								tctol0 = tctol0 / SCY13y;
								new_time7 = new_time7 * SCY13n;
								SCY13n = Math.Min(SCY13n * requiredAcceleration * inverseAccelerationLimit, Vdd);
								new_time7 = new_time7 / SCY13n;
								if (SCY13y >= right)
								{
									break;
								}
							}
						}
					}
				}

				// Example: TT 2.0 and T567 0.4. A blendTime of 0.6 exceeds T567, giving
				// TransitionTime 2.0 - 0.5 * 1.0 = 1.5; a blendTime of 0.3 gives 1.7.
				blendTime = Math.Min(SCY13n, SCY13y);
				if (blendTime > currentMotionBlock.SCurveFactors.T567)
				{
					currentMotionBlock.TransitionTime = currentMotionBlock.SCurveFactors.TT - 0.5 * (currentMotionBlock.SCurveFactors.T567 + blendTime);
				}
				else
				{
					currentMotionBlock.TransitionTime = currentMotionBlock.SCurveFactors.TT - blendTime;
				}

				// apply time to next motion
				nextMotionBlock.T4 = (double)(nextMotionBlock.T4 - 0.5 * (SCY13y - initialSCY13y));
				// Example: initial 0.3 extended to 0.45 takes 0.075 off T4 and multiplies T1 and
				// T2 by 1.5, so 2 * T1 + T2 becomes 0.45.
				SCY13y = SCY13y / initialSCY13y;
				nextMotionBlock.T1 = nextMotionBlock.T1 * SCY13y;
				nextMotionBlock.T2 = nextMotionBlock.T2 * SCY13y;
			}
			else
			{
				// Example: TT 2.0, a next-block duration sum of 1.0 and OverlapCriteria 30 give
				// TransitionTime 1.7. The value is floored at half a tick, and the next block's
				// times are left untouched.
				tctol0 = (double)(nextMotionBlock.T6 +
					2.0 * ((double)nextMotionBlock.T5 + (double)nextMotionBlock.T1) +
						nextMotionBlock.T2 + nextMotionBlock.T4);
				tctol0 = currentMotionBlock.SCurveFactors.TT - (double)(tctol0 * nextMotionBlock.OverlapCriteria * 0.01);
				currentMotionBlock.TransitionTime = Math.Max(tctol0, (double)(parameters.TrajectoryTick / 2.0));
				return;
			}
			// Cleared on the time-based path that runs to the end; the early return above and the
			// percentage branch skip this line.
			nextMotionBlock.OverlapMode = 0;
		}

		/// <summary>
		/// Precomputes the cumulative phase times and the coefficients that AccelFactor,
		/// DecelFactor and the cruise step use. Their factor is 1 at time zero and falls to 0 at
		/// TT, so each phase is a polynomial in the block's time.
		/// </summary>
		private void CalculateSCurveFactors(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock)
		{
			double counters, ftemp8, ftemp4;
			double ftemp;

			double dMinMoveTime = parameters.MinimumMoveTime;

			//Check for non-zero curved times before looking at linear motions.
			if (motionBlock.T1 != 0 || motionBlock.T5 != 0)
			{
				// The jerk-limited layout is T1 ramp, T2 constant, T1 ramp for acceleration, then
				// T4 cruise, then T5 ramp, T6 constant, T5 ramp for deceleration.
				motionBlock.SCurveFactors.T12 = motionBlock.T1 + motionBlock.T2;
				motionBlock.SCurveFactors.T123 = motionBlock.SCurveFactors.T12 + motionBlock.T1;
				// Pads acceleration to at least one tick by lengthening T2. Example: tick 0.004
				// with T1 = T2 = 0.001 gives T123 0.003, so T2 becomes 0.002 and T123 becomes
				// 0.004.
				if (motionBlock.SCurveFactors.T123 < parameters.TrajectoryTick)
				{
					counters = parameters.TrajectoryTick - motionBlock.SCurveFactors.T123;
					motionBlock.T2 += counters;
					motionBlock.SCurveFactors.T12 += counters;
					motionBlock.SCurveFactors.T123 += counters;
				}

				double hold1 = motionBlock.T5 + motionBlock.T6;
				motionBlock.SCurveFactors.T567 = hold1 + motionBlock.T5;
				if (motionBlock.SCurveFactors.T567 < parameters.TrajectoryTick)
				{
					counters = parameters.TrajectoryTick - motionBlock.SCurveFactors.T567;
					motionBlock.T6 += counters;
					hold1 += counters;
					motionBlock.SCurveFactors.T567 += counters;
				}

				if (dMinMoveTime > 0.0)
				{
					// Any shortfall against MinimumMoveTime is added to the cruise. Example:
					// minimum 1.0 with phases summing to 0.8 adds 0.2 to T4.
					counters = dMinMoveTime - (motionBlock.SCurveFactors.T123 + motionBlock.SCurveFactors.T567 + motionBlock.T4);
					if (counters > 0.0)
						motionBlock.T4 += counters;
				}

				// Cumulative phase ends: T1234 is where cruise ends, T123456 is where the last
				// deceleration ramp starts, and TT is the total time.
				motionBlock.SCurveFactors.T1234 = motionBlock.SCurveFactors.T123 + motionBlock.T4;
				motionBlock.SCurveFactors.T123456 = motionBlock.SCurveFactors.T1234 + hold1;
				motionBlock.SCurveFactors.Ti567 = 1.0 / motionBlock.SCurveFactors.T567;
				motionBlock.SCurveFactors.TT = motionBlock.SCurveFactors.T1234 + motionBlock.SCurveFactors.T567;
				ftemp8 = motionBlock.SCurveFactors.TT + motionBlock.T4;
				// The cruise factor has slope K42; K41 is where that line would reach zero.
				motionBlock.SCurveFactors.K21 = 1.0 / (motionBlock.SCurveFactors.T12 * ftemp8);
				motionBlock.SCurveFactors.K41 = motionBlock.SCurveFactors.T123456 - 0.5 * motionBlock.T6;
				motionBlock.SCurveFactors.K42 = 2.0 * motionBlock.SCurveFactors.T12 * motionBlock.SCurveFactors.K21;
				motionBlock.SCurveFactors.K61 = 1.0 / (hold1 * ftemp8);

				motionBlock.SCurveFactors.T1x3 = 3.0 * motionBlock.T1;
				motionBlock.SCurveFactors.K11 = motionBlock.SCurveFactors.K21 / motionBlock.SCurveFactors.T1x3;
				motionBlock.SCurveFactors.K22 = (1.0 / 3.0) * motionBlock.T1 * motionBlock.T1;
				motionBlock.SCurveFactors.K31 = motionBlock.SCurveFactors.T1x3 * (motionBlock.T2 + motionBlock.SCurveFactors.T12);
				motionBlock.SCurveFactors.K32 = motionBlock.SCurveFactors.T1x3 * (motionBlock.T2 * motionBlock.SCurveFactors.T12 + motionBlock.SCurveFactors.K22);
				motionBlock.SCurveFactors.K51 = (1.0 / 3.0) * motionBlock.SCurveFactors.K61 / motionBlock.T5;
				motionBlock.SCurveFactors.K52 = 6.0 * motionBlock.T5 * hold1;
				motionBlock.SCurveFactors.K53 = 0.5 * motionBlock.SCurveFactors.K52 * motionBlock.SCurveFactors.T567;
				motionBlock.SCurveFactors.K62 = (1.0 / 3.0) * motionBlock.T5 * motionBlock.T5;
				return;
			}

			// Ensure t2 and t6 last at least one time tick
			if (motionBlock.T2 < parameters.TrajectoryTick) { motionBlock.T2 = parameters.TrajectoryTick; }
			if (motionBlock.T6 < parameters.TrajectoryTick) { motionBlock.T6 = parameters.TrajectoryTick; }

			if (dMinMoveTime > 0.0)
			{
				counters = dMinMoveTime - (motionBlock.T2 + motionBlock.T6 + motionBlock.T4);
				if (counters > 0.0)
					motionBlock.T4 += counters;
			}
			// Linear profile with no jerk phases: acceleration ends at T2, deceleration lasts T6,
			// and TT equals T123456.
			double param5 = motionBlock.T2;
			motionBlock.SCurveFactors.T12 = param5;
			motionBlock.SCurveFactors.T567 = ftemp4 = motionBlock.T6;
			motionBlock.SCurveFactors.T123 = param5;
			motionBlock.SCurveFactors.T1234 = param5 + motionBlock.T4;
			motionBlock.SCurveFactors.T123456 = motionBlock.SCurveFactors.T1234 + ftemp4;
			motionBlock.SCurveFactors.Ti567 = 1.0 / ftemp4;
			motionBlock.SCurveFactors.TT = motionBlock.SCurveFactors.T123456;
			ftemp = motionBlock.SCurveFactors.T123456 + motionBlock.T4;
			motionBlock.SCurveFactors.K21 = ftemp8 = 1.0 / (param5 * ftemp);
			motionBlock.SCurveFactors.K41 = motionBlock.SCurveFactors.T123456 - 0.5 * ftemp4;
			motionBlock.SCurveFactors.K42 = 2.0 * param5 * ftemp8;
			motionBlock.SCurveFactors.K61 = 1.0 / (ftemp4 * ftemp);
		}

		/// <summary>
		/// Either ramp being nonzero selects the S-curve timing; only when both are zero are
		/// square-wave times used.
		/// </summary>
		private void CalculateSingleTime(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock, int startIndex, int numberOfDOF)
		{

			// Determine wether to use an S-Curve or Square wave profile
			if (motionBlock.ActualProfile.AccelRamp != 0.0f || motionBlock.ActualProfile.DecelRamp != 0.0f)
			{
				SCurveUtils.CalculateSCurveTimes(parameters, motionBlock, startIndex, numberOfDOF);
			}
			else
			{
				SquareWaveUtils.CalculateSquareWaveTimes(parameters, motionBlock, startIndex, numberOfDOF);
			}

		}

		private void ProcessAccelerationPhase(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryCalculationState state)
		{

			if (state.FirstTime)
			{
				// The first pass puts time at zero and starts in the ramp phase only when
				// AccelRamp is set.
				state.TrajectoryTime = 0.0;
				state.CurrentSCurvePhase = motionBlock.ActualProfile.AccelRamp != 0.0f ? SCurvePhases.Acceleration_Up : SCurvePhases.Acceleration_Linear;
				state.FirstTime = false;
			}

			// Iterate while time is less than end of acceleration
			if (state.TrajectoryTime < (double)motionBlock.SCurveFactors.T123)
			{
				var sCurvePhase = state.CurrentSCurvePhase;
				// The phase is carried in the state between ticks, so AccelFactor skips sub-phases
				// that are already finished.
				AccelFactor(motionBlock, state.TrajectoryTime, ref sCurvePhase, out var accelFactor);
				state.CurrentSCurvePhase = sCurvePhase;
				state.TrajectoryFactor = accelFactor;
				interpolationHelper.Interpolate(parameters, plan, motionBlock, state.TrajectoryFactor);
			}
			else
			{
				// Reached at T123; no point is stored for this pass, and the cruise handler
				// samples the same time.
				state.CurrentState = TrajectoryStates.ConstantVelocity;
			}
		}

		private void ProcessConstantVelocityPhase(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, TrajectoryCalculationState state)
		{

			if (state.FirstTime)
			{
				state.CurrentSCurvePhase = SCurvePhases.Velocity_Constant;
				state.FirstTime = false;
			}

			// Check if another segment and we are overlapping on it
			if (nextMotionBlock != null && state.TrajectoryTime > motionBlock.TransitionTime && !motionBlock.CantCP)
			{
				// Checked before the cruise window, so a blend can begin mid-cruise. It needs a
				// lookahead, time past TransitionTime, and a block that is allowed to blend.
				state.CurrentState = TrajectoryStates.Transition;
				return;
			}

			// Constant velocity block (if it exists)
			if (state.TrajectoryTime < (double)motionBlock.SCurveFactors.T1234)
			{
				// Linear in time. In the linear-profile layout this meets the acceleration factor
				// at T2.
				state.TrajectoryFactor = (motionBlock.SCurveFactors.K41 - state.TrajectoryTime) * motionBlock.SCurveFactors.K42;
				interpolationHelper.Interpolate(parameters, plan, motionBlock, state.TrajectoryFactor);
			}
			else
			{
				// Reached at T1234; a block with no cruise passes straight through to
				// deceleration.
				state.CurrentState = TrajectoryStates.Deceleration;
			}

		}

		private void ProcessDecelerationPhase(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, TrajectoryCalculationState state)
		{

			if (state.FirstTime)
			{
				state.CurrentSCurvePhase = motionBlock.ActualProfile.DecelRamp != 0.0f ? SCurvePhases.Deceleration_UP : SCurvePhases.Deceleration_Linear;
				state.FirstTime = false;
			}

			// Check if another segment and we are overlapping on it
			if (nextMotionBlock != null && state.TrajectoryTime > motionBlock.TransitionTime && !motionBlock.CantCP)
			{
				// The same handover test as in cruise, so a blend can also begin during
				// deceleration.
				state.CurrentState = TrajectoryStates.Transition;
				return;
			}

			// Deceleration block
			if (state.TrajectoryTime < (double)motionBlock.SCurveFactors.TT)
			{
				var sCurvePhase = state.CurrentSCurvePhase;
				DecelFactor(motionBlock, state.TrajectoryTime, ref sCurvePhase, out var decelFactor);
				state.CurrentSCurvePhase = sCurvePhase;
				state.TrajectoryFactor = decelFactor;
				interpolationHelper.Interpolate(parameters, plan, motionBlock, state.TrajectoryFactor);
			}
			else
			{
				// Reached only when no blend took over; the factor reaches zero at TT.
				state.CurrentState = TrajectoryStates.Idle;
			}

		}

		private void ProcessTransitionPhase(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, TrajectoryCalculationState state)
		{

			if (state.FirstTime)
			{
				// Blending factors are set once, from the time at which the handover began.
				InitializeBlendingFactors(parameters, motionBlock, nextMotionBlock, state);
				state.CurrentSCurvePhase = motionBlock.BlendingFactors.CurrentMotionSCurveState;
				state.FirstTime = false;
			}

			// Handle cases of overlapping
			double currentTime = (double)(state.TrajectoryTime - motionBlock.BlendingFactors.TrajectoryTimeOffset);
			// The next block's acceleration runs on currentTime, which starts at zero. The current
			// block's deceleration is read at a stretched time that starts at T1234 (or at the
			// handover time if deceleration had already begun).
			double stretchTime = (double)(currentTime * motionBlock.BlendingFactors.StretchTimeS + motionBlock.BlendingFactors.StretchTimeO);

			// Check for overlap move in progress
			if (stretchTime < (double)(motionBlock.SCurveFactors.TT))
			{
				var sCurvePhase = motionBlock.BlendingFactors.CurrentMotionSCurveState;
				DecelFactor(motionBlock, stretchTime, ref sCurvePhase, out double decFactor);
				motionBlock.BlendingFactors.CurrentMotionSCurveState = sCurvePhase;

				// Scaling by StretchFactor keeps the stretched deceleration matched to the cruise
				// it replaces.
				double tempFactor = (double)(motionBlock.BlendingFactors.StretchFactor * decFactor);

				sCurvePhase = motionBlock.BlendingFactors.NextMotionSCurveState;
				AccelFactor(nextMotionBlock, currentTime, ref sCurvePhase, out double accelFactor);
				motionBlock.BlendingFactors.NextMotionSCurveState = sCurvePhase;
				state.TrajectoryFactor = (double)accelFactor;
				// Blends the two blocks; the current block's factor falls toward zero while the
				// next block's factor leaves 1.
				interpolationHelper.Blend(parameters, plan, motionBlock, nextMotionBlock, tempFactor, accelFactor);
			}
			else
			{
				// Ends when the stretched clock reaches the current block's TT; the next block
				// then resumes at its own T123.
				state.CurrentState = TrajectoryStates.Idle;
			}

		}

		/// <summary>
		/// Ensure the current configuration is valid for the current move, this is required because
		/// the kinematic resolution occurs in forward order whereas the motion/machine constraint checking occurs in backwards order.
		/// For example, if you require a path that starts and finishes in the left (a3 negative), but passes through the 
		/// right (a3 positive) configuration. If the path (trajectory) requires a right configuration, then the trajectory generator
		/// would crash because parameters are resolved from first to last in kinematic resolution.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="plan"></param>
		/// <param name="motionBlock"></param>
		/// <param name="previousMotionBlock"></param>
		private bool ValidateConfiguration(TrajectoryParameters parameters, TrajectoryPlan plan, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock previousMotionBlock)
		{

			TrajectoryLocation startLocation = motionBlock.StartLocation;
			TrajectoryLocation endLocation = motionBlock.EndLocation;
			int configuration;

			// A Cartesian end must have an inverse kinematics solution in the chosen
			// configuration; the solved angles are only used for this test.
			if (endLocation.IsCartesian)
			{

				// Calculate the joint positions using our inverse kinematic values
				GplTransform endTransform = GetTransform(parameters, endLocation);

				double[] localTargetJointAngles;
				// If the plan already has points, its last point supplies both the seed and the
				// configuration; otherwise the start location supplies them.
				if (plan.TrajectoryPoints.Any())
				{
					// Take the end position of the previous move as the 'local' origin, as we trajectory is 
					// blended between motion blocks this is a more appropriate starting point
					TrajectoryPoint localOriginPoint = plan.TrajectoryPoints.Last();
					localTargetJointAngles = localOriginPoint.JointPosition.ToArray();
					configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, localTargetJointAngles);
				}
				else
				{
					// This is the first block in the trajectory 
					configuration = GetConfiguration(parameters, startLocation);
					if (!GetJointAngles(parameters, startLocation, false, out localTargetJointAngles))
					{
						return false;
					}
				}

				SolutionMode solutionMode;

				// Joint moves solve in PlanJoint mode with the start location's configuration,
				// whichever seed was picked above.
				if (parameters.MotionType == TrajectoryMotionType.Joint)
				{
					solutionMode = SolutionMode.PlanJoint;
					configuration = GetConfiguration(parameters, startLocation);
				}
				else
				{
					solutionMode = SolutionMode.PlanCarteisan;
				}

				// Only results below NoError fail here, unlike GetJointAngles, which fails on any
				// result other than NoError.
				if (kinematicService.InverseKinematics(parameters.Descriptor, parameters.BaseTransform, parameters.ToolTransform, endTransform, solutionMode, configuration, ref localTargetJointAngles) < KinematicErrors.NoError)
				{
					plan.Status = TrajectoryGeneratorStatus.InvalidConfiguration;
					return false;
				}

			}
			else
			{
				// For a joint end, the configuration comes from the end joints themselves; the
				// transform computed here is not used.
				GetTransform(parameters, endLocation);
				GetJointAngles(parameters, endLocation, false, out double[] targetJointAngles);
				configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, targetJointAngles);

				if (motionBlock.MotionType != TrajectoryMotionType.Joint)
				{
					int currentConfiguration = GetConfiguration(parameters, motionBlock.StartLocation);
					// A non-joint move may not change configuration. A joint end whose joints give
					// configuration 2 after a start in configuration 1 fails, while a joint move
					// allows it.
					if (configuration != currentConfiguration)
					{
						plan.Status = TrajectoryGeneratorStatus.InvalidConfiguration;
						return false;
					}
				}

			}

			return true;

		}

		/// <summary>
		/// Ensure that the move is within limits
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="location"></param>
		/// <returns></returns>
		private bool IsInRange(TrajectoryParameters parameters, TrajectoryLocation location)
		{
			// Obtain joint angles from location - is location is a Cartesian point we need to 
			// perform inverse kinematics 

			if (!GetJointAngles(parameters, location, false, out double[] angles))
			{
				return false;
			}

			RobotDescriptor descriptor = parameters.Descriptor;

			// In range only when the descriptor's limit check on the solved angles returns
			// NoError.
			return kinematicService.InRange(descriptor, angles) == KinematicErrors.NoError;
		}

		/// <summary>
		/// Obtain the configuration for the provided location
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="location"></param>
		/// <returns></returns>
		private int GetConfiguration(TrajectoryParameters parameters, TrajectoryLocation location)
		{
			// Cartesian locations return their stored value, which may still be 0 if no earlier
			// location supplied one.
			if (location.IsCartesian)
			{
				// If Cartesian - return the configuration as provided
				return location.Configuration;
			}

			// If joints - calculate the configuration using forward kinematics

			RobotDescriptor descriptor = parameters.Descriptor;
			GplTransform toolTransform = parameters.ToolTransform;
			// These are the location's own joints, so the result follows the location itself.
			double[] jointAngles = location.JointPosition.ToArray();

			return kinematicService.GetConfiguration(descriptor, toolTransform, jointAngles);
		}

		private bool GetJointAngles(TrajectoryParameters parameters, TrajectoryLocation location, bool applySolutionModeFlags, out double[] angles)
		{
			if (!location.IsCartesian)
			{
				angles = location.JointPosition.ToArray();
				return true;
			}

			RobotDescriptor descriptor = parameters.Descriptor;
			GplTransform baseTransform = parameters.BaseTransform;
			GplTransform toolTransform = parameters.ToolTransform;
			int configuration = location.Configuration;

			// The seed is the latest ReferencePosition, so the solution stays on the branch the
			// path is already following.
			angles = parameters.ReferencePosition.ToArray();
			if (configuration == 0)
			{
				// An unset configuration is taken from the seed joints.
				configuration = kinematicService.GetConfiguration(parameters.Descriptor, parameters.ToolTransform, angles);
			}

			SolutionMode solutionMode = SolutionMode.None;
			// The Cartesian solution mode is used only when the caller asks for it and the profile
			// is Straight.
			if (applySolutionModeFlags && parameters.Profile.Straight)
			{
				solutionMode = SolutionMode.PlanCarteisan;
			}

			// Returns true only on NoError; angles keeps whatever the solver left in it.
			return kinematicService.InverseKinematics(descriptor, baseTransform, toolTransform, location.CartesianPosition, solutionMode, configuration, ref angles) == KinematicErrors.NoError;
		}

		/// <summary>
		/// Return a fully resolved Cartesian transform for the provided location
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="location"></param>
		/// <returns></returns>
		private GplTransform GetTransform(TrajectoryParameters parameters, TrajectoryLocation location)
		{

			// If a Cartesian transform is provided use it
			if (location.IsCartesian)
			{
				// Cartesian locations are used as given; joint locations get their pose from
				// forward kinematics with the same base and tool.
				return new GplTransform(location.CartesianPosition);
			}

			// Request forward kinematic solution 
			RobotDescriptor descriptor = parameters.Descriptor;               // Robot Descriptor
			GplTransform baseTransform = parameters.BaseTransform;           // Base Transform (World position of base)
			GplTransform toolTransform = parameters.ToolTransform;           // Tool Transform (Tool position)
			double[] angles = location.JointPosition.ToArray(); // Build angles using supplied method

			return kinematicService.ForwardKinematics(descriptor, baseTransform, toolTransform, angles);

		}

		/// <summary>
		/// Acceleration factor assessment (input), phase is updated for next iteration
		/// </summary>
		/// <param name="motionBlock"></param>
		/// <param name="time"></param>
		/// <param name="phase"></param>
		/// <returns></returns>
		private void AccelFactor(TrajectoryMotionBlock motionBlock, double time, ref SCurvePhases phase, out double factor)
		{
			// Sub-phases fall through in one call: ramp up until T1, constant until T1 + T2, ramp
			// down after that. Example: with T1 0.1 and T2 0.2, time 0.25 moves the phase to
			// Acceleration_Max and evaluates it.
			if (phase == SCurvePhases.Acceleration_Up)
			{
				if (time < (double)motionBlock.T1)
				{
					factor = 1.0 - time * time * time * motionBlock.SCurveFactors.K11;
					return;
				}
				phase = SCurvePhases.Acceleration_Max;
			}
			if (phase == SCurvePhases.Acceleration_Max)
			{
				double ftemp = time - motionBlock.T1;
				if (ftemp <= (double)motionBlock.T2)
				{
					factor = 1.0 - (time * ftemp + motionBlock.SCurveFactors.K22) * motionBlock.SCurveFactors.K21;
					return;
				}
				phase = SCurvePhases.Acceleration_Down;
			}
			if (phase == SCurvePhases.Acceleration_Down)
			{
				double ftemp = time - motionBlock.SCurveFactors.T12;
				factor = 1.0 - (((motionBlock.SCurveFactors.T1x3 - ftemp) * ftemp + motionBlock.SCurveFactors.K31) * ftemp + motionBlock.SCurveFactors.K32) * motionBlock.SCurveFactors.K11;
				return;
			}
			// Linear profile, or any phase not matched above: a parabola from 1 at time zero.
			factor = 1.0 - time * time * motionBlock.SCurveFactors.K21;
		}

		/// <summary>
		/// Deceleration factor assessment (input), phase is updated for next iteration
		/// </summary>
		/// <param name="motionBlock"></param>
		/// <param name="time"></param>
		/// <param name="phase"></param>
		/// <returns></returns>
		private void DecelFactor(TrajectoryMotionBlock motionBlock, double time, ref SCurvePhases phase, out double factor)
		{
			double ftemp;
			// Ramp up for T5 after T1234, hold until T123456, then ramp down; any other phase uses
			// the linear parabola at the end.
			if (phase == SCurvePhases.Deceleration_UP)
			{
				ftemp = time - motionBlock.SCurveFactors.T1234;
				if (ftemp <= (double)motionBlock.T5)
				{
					factor = (ftemp * ftemp - motionBlock.SCurveFactors.K52) * ftemp + motionBlock.SCurveFactors.K53;
					factor = factor * motionBlock.SCurveFactors.K51;
					return;
				}
				phase = SCurvePhases.Deceleration_MX;
			}
			if (phase == SCurvePhases.Deceleration_MX)
			{
				ftemp = time - motionBlock.SCurveFactors.T123456;
				if (ftemp <= 0.0)
				{
					factor = (ftemp - motionBlock.T5) * ftemp + motionBlock.SCurveFactors.K62;
					factor = factor * motionBlock.SCurveFactors.K61;
					return;
				}
				phase = SCurvePhases.Deceleration_DN;
			}
			if (phase == SCurvePhases.Deceleration_DN)
			{
				ftemp = time - motionBlock.SCurveFactors.TT;
				// Cubic that reaches exactly 0 at TT.
				factor = -motionBlock.SCurveFactors.K51 * ftemp * ftemp * ftemp;
				return;
			}
			ftemp = time - motionBlock.SCurveFactors.T123456;
			// Linear deceleration: a parabola that reaches 0 at T123456, which equals TT in that
			// layout.
			factor = ftemp * ftemp * motionBlock.SCurveFactors.K61;
		}

		/// <summary>
		/// Sets up the two clocks used by the transition: the offset that gives the next block time
		/// zero, and the mapping of that time onto the current block's deceleration.
		/// </summary>
		private void InitializeBlendingFactors(TrajectoryParameters parameters, TrajectoryMotionBlock motionBlock, TrajectoryMotionBlock nextMotionBlock, TrajectoryCalculationState state)
		{

			BlendingFactors blendingFactors = motionBlock.BlendingFactors;

			blendingFactors.TrajectoryTimeOffset = state.TrajectoryTime;
			double temp = motionBlock.SCurveFactors.T1234 - state.TrajectoryTime;
			if (temp > 0.0)
			{
				temp = motionBlock.SCurveFactors.T1234 - motionBlock.TransitionTime;
				// When the handover starts before deceleration, the remaining deceleration is
				// spread over T567 + 2 * (T1234 - TransitionTime). Example: T567 0.4, T1234 1.0
				// and TransitionTime 0.9 give StretchTimeS 0.4 / 0.6 and StretchFactor 1.5, so TT
				// 1.4 is reached 0.6 after the handover.
				blendingFactors.StretchTimeS = motionBlock.SCurveFactors.T567 / (motionBlock.SCurveFactors.T567 + 2.0 * temp);
				blendingFactors.StretchTimeO = motionBlock.SCurveFactors.T1234;
				blendingFactors.StretchFactor = 1.0 + 2.0 * temp * motionBlock.SCurveFactors.Ti567;
			}
			else
			{
				// Once deceleration has begun, there is no stretch: the current block continues on
				// its own timeline from the handover time.
				temp = 0.0;
				blendingFactors.StretchTimeS = 1.0;
				blendingFactors.StretchTimeO = temp + state.TrajectoryTime;
				blendingFactors.StretchFactor = 1.0;
			}
			// Each block's starting sub-phase depends on whether it has a ramp time (T5 for
			// deceleration, T1 for acceleration).
			blendingFactors.CurrentMotionSCurveState = motionBlock.T5 != 0.0 ? SCurvePhases.Deceleration_UP : SCurvePhases.Deceleration_Linear;
			blendingFactors.NextMotionSCurveState = nextMotionBlock.T1 != 0.0 ? SCurvePhases.Acceleration_Up : SCurvePhases.Acceleration_Linear;

		}

		private double dSQR(double A)
		{
			return A * A;
		}

		#endregion

	}

}
