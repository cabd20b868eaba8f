/*
 * Simulates a jog by planning a trajectory from the robot's current position with the trajectory
 * generator. It then moves the modelled robot through the plan's joint positions in step with
 * elapsed time. Jog-above first offsets the Cartesian target by the clearance height. The driver
 * always reports itself active.
 */
#nullable disable
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;
using System.Diagnostics;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    public class JogToVirtualDriver : JogToDriverBase
    {
        private readonly ITrajectoryGenerator trajectoryGenerator;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly Func<float> jogSpeedHelper;
        
        private bool isComplete;

        public override bool IsActive => true;
        public override bool IsComplete => isComplete;

        public JogToVirtualDriver(ILanguageService languageService, ITrajectoryGenerator trajectoryGenerator, IRobotDescriptorContext robotDescriptorContext, Func<float> jogSpeedHelper)
            : base(languageService)
        {
            this.trajectoryGenerator = trajectoryGenerator;
            this.robotDescriptorContext = robotDescriptorContext;
            this.jogSpeedHelper = jogSpeedHelper;
        }

        public override void PerformJogTo(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            PerformJog(destination, resolvedCartesianPosition, straightLineMotion);
        }
        public override void PerformJogAbove(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            // Composes the resolved position with a transform built from (0, 0, ZClearance), and
            // keeps the original destination for its type and configuration.
            var newDestination = resolvedCartesianPosition * new GplTransform(0, 0, destination.ZClearance);
            PerformJog(destination, newDestination, straightLineMotion);
        }

        private void PerformJog(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            StatusMessage = string.Empty;

            var descriptor = robotDescriptorContext.RobotDescriptor;
            var currentPosition = robotDescriptorContext.RobotPosition;

            var configuration = destination.Config;
            // A configuration of 0 means none was given, so the robot's current configuration is
            // used instead.
            if (configuration == 0)
                configuration = robotDescriptorContext.RobotConfiguration;

            var start = new TrajectoryLocation(currentPosition);
            TrajectoryLocation stop;

            if (destination.Type == LocationType.Cartesian)
            {
                stop = new TrajectoryLocation(resolvedCartesianPosition, configuration);
            }
            else
            {
                stop = new TrajectoryLocation(destination.JointPosition);
            }

            var parameters = new TrajectoryParameters(descriptor, currentPosition, start, stop);
            parameters.BaseTransform = robotDescriptorContext.BaseTransformation;
            parameters.ToolTransform = robotDescriptorContext.ToolTransformation;

            // When no speed helper was supplied, the jog speed falls back to 10.
            parameters.Profile.Speed = jogSpeedHelper?.Invoke() ?? 10f;
            parameters.Profile.Straight = straightLineMotion;

            var plan = trajectoryGenerator.Generate(parameters);
            // For a plan that cannot be run, the out-of-range text stays shown and the method
            // blocks until IsJogging is cleared, so the caller sees the error for as long as the
            // jog is held.
            if (!plan.IsValid)
            {                
                TryGetLanguageText(ControllerError.JointOutOfRange, out string statusText);
                StatusMessage = statusText;
                while (IsJogging)
                {
                    System.Threading.Thread.Sleep(10);                        
                }
                StatusMessage = "";

                return;
            }

            var watch = Stopwatch.StartNew();
            // Total playback time in milliseconds, with TrajectoryTick counted in seconds. For
            // example, 200 points at a tick of 0.01 give 2000 ms.
            var maximumTimeMs = plan.TrajectoryPoints.Count * parameters.TrajectoryTick * 1000;

            IsJogActive = true;
            StatusMessage = Translate("Common_JogToVirtualDriver_Active");

            var lastPointTime = 0;
            while (IsJogging && watch.ElapsedMilliseconds < maximumTimeMs)
            {
                // The point index is the elapsed time divided by the tick in milliseconds; at 1234
                // ms with a 0.01 tick that is point 123. Because elapsed time stays under the
                // maximum, the index stays below the point count. Point 0 is never applied,
                // because lastPointTime starts at 0.
                var currentPointTime = (int)(watch.ElapsedMilliseconds / (1000 * parameters.TrajectoryTick));                
                if (lastPointTime != currentPointTime)
                {
                    lastPointTime = currentPointTime;

                    robotDescriptorContext.RepositionRobot(plan.TrajectoryPoints[lastPointTime].JointPosition);
                }

                System.Threading.Thread.Sleep(10);
            }

            // Sleep timing can end the loop before the last index is reached. So a jog that was
            // not stopped is snapped to the final point, so it finishes exactly at the target.
            if (IsJogging && plan.TrajectoryPoints.Count > 0 && lastPointTime != plan.TrajectoryPoints.Count - 1)
                robotDescriptorContext.RepositionRobot(plan.TrajectoryPoints[plan.TrajectoryPoints.Count - 1].JointPosition);

            StatusMessage = "";
            IsJogActive = false;
        }
    }
}
