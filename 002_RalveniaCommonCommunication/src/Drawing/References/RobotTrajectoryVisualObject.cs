/*
 * Holds a robot trajectory for drawing: a list of trajectory points plus five colours, one each
 * for acceleration, constant-velocity, deceleration, transition and other points. Point and colour
 * changes go through the base class's UpdateList and UpdateValue, and the description joins the
 * linked trajectory's summary with its project name.
 */
using System.Collections.Generic;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Drawing;

namespace Ralvenia.Common.Communication.Drawing.References
{
    public class RobotTrajectoryVisualObject : VisualObjectBase
    {
        private readonly List<TrajectoryPoint> points;
        private VisualColor accelerationColor;
        private VisualColor constantVelocityColor;
        private VisualColor decelerationColor;
        private VisualColor transitionColor;
        private VisualColor otherColor;
        
        public VisualProjectDataLinkTrajectory TrajectoryLink { get; private set; }

        public TrajectoryPoint[] Points
        {
            // Returns a new array on each call, so callers cannot change the internal list through
            // it.
            get => points.ToArray();
            set => UpdateList(value, points);
        }

        public VisualColor AccelerationColor
        {
            get => accelerationColor;
            set => UpdateValue(value, ref accelerationColor);
        }

        public VisualColor ConstantVelocityColor
        {
            get => constantVelocityColor;
            set => UpdateValue(value, ref constantVelocityColor);
        }

        public VisualColor DecelerationColor
        {
            get => decelerationColor;
            set => UpdateValue(value, ref decelerationColor);
        }

        public VisualColor TransitionColor
        {
            get => transitionColor;
            set => UpdateValue(value, ref transitionColor);
        }

        public VisualColor OtherColor
        {
            get => otherColor;
            set => UpdateValue(value, ref otherColor);
        }

        public RobotTrajectoryVisualObject(VisualProjectDataLinkTrajectory trajectoryLink) : base(0)
        {
            TrajectoryLink = trajectoryLink;
            // The list is created once here, and the Points setter hands this same instance to
            // UpdateList instead of replacing it.
            points = new List<TrajectoryPoint>();
            AccelerationColor = new VisualColor(255, 0, 0);
            ConstantVelocityColor = new VisualColor(0, 255, 0);
            DecelerationColor = new VisualColor(0, 0, 255);
            TransitionColor = new VisualColor(100, 100, 100);
            OtherColor = VisualColor.Default;

            // TrajectorySummary is read each time the description is requested, not at
            // construction, so the text follows later summary changes.
            DescriptionProvider = () => $"{trajectoryLink.TrajectorySummary} [{trajectoryLink.Project.Name}]";
        }
    }
}
