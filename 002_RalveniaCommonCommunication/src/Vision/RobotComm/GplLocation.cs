/*
 * Holds a robot pose: it takes the six pose values from GplTransform and adds a robot number, a Z
 * clearance, a width, a height, a target radius and a tool-Z approach flag.
 */
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public class GplLocation : GplTransform
    {
        public int Robot { get; set; } = 1;
        public double ZClearance { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double TargetRadius { get; set; }
        public bool ToolZApproach { get; set; }
        /// <summary>
        /// A pose counts as undefined only when all six values are exactly zero, so a real pose at
        /// the origin with no rotation also reads as undefined.
        /// </summary>
        public bool IsDefined
        {
            get
            {
                return (
                    (X != 0) ||
                    (Y != 0) ||
                    (Z != 0) ||
                    (Yaw != 0) ||
                    (Pitch != 0) ||
                    (Roll != 0)
                );
            }
        }

        public GplLocation()
            : base()
        {

        }

        /// <summary>
        /// Copies only the six pose values, so the extra properties keep their defaults: Robot
        /// stays 1 and the rest stay zero or false.
        /// </summary>
        public GplLocation(GplTransform transform)
            : base(transform.ToArray())
        {

        }

        public GplLocation(GplLocation location)
            : base(location.ToArray())
        {
            Robot = location.Robot;
            ZClearance = location.ZClearance;
            ToolZApproach = location.ToolZApproach;
            Width = location.Width;
            Height = location.Height;
            TargetRadius = location.TargetRadius;
        }
    }
}
