/*
 * Holds the drawing state for a robot location: a radius, an in-range status and the link to its
 * location data, with a description built from that link's reference name and project name.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Drawing;

namespace Ralvenia.Common.Communication.Drawing.References
{
    public class RobotLocationVisualObject : VisualObjectBase
    {
        private double radius;
        private InRangeStatus inRange;
        
        public double Radius
        {
            get => radius;
            set => UpdateValue(value, ref radius);
        }

        public InRangeStatus InRange
        {
            get => inRange;
            set => UpdateValue(value, ref inRange);
        }

        public VisualProjectDataLinkLocation LocationLink { get; private set; }

        public RobotLocationVisualObject(VisualProjectDataLinkLocation locationLink) : base(0)
        {
            Radius = 100; 
            LocationLink = locationLink;
            DescriptionProvider = () => $"{LocationLink.LocationData.ReferenceName} [{LocationLink.Project.Name}]";
            // Assigned through the field rather than the InRange setter, so UpdateValue is not
            // called for this starting status.
            inRange = InRangeStatus.InRange;
        }
    }
}
