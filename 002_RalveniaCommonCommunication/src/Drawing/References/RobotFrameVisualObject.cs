/*
 * Draws a robot frame as a plane whose translucent fill shows whether the frame is in range.
 * Setting InRange recolours the plane, and the description is built on request from the linked
 * frame's reference name and project name.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;

namespace Ralvenia.Common.Communication.Drawing.References
{
    public class RobotFrameVisualObject : PlaneVisualObject
    {
        private bool inRange;
        
        public bool InRange
        {
            get => inRange;
            set
            {
                // The plane is recoloured only when UpdateValue returns true, so assigning the
                // current value again leaves it alone.
                if (UpdateValue(value, ref inRange))
                {
                    UpdatePlaneColor();
                }
            }
        }
        
        public VisualProjectDataLinkFrame FrameLink { get; private set; }

        public RobotFrameVisualObject(VisualProjectDataLinkFrame locationLink, int order = 0) : base(order)
        {
            FrameLink = locationLink;
            DescriptionProvider = () => $"{FrameLink.FrameData.ReferenceName} [{FrameLink.Project.Name}]";
            Color = new VisualColor(0, 100, 100);
            // inRange starts false, so a new frame's plane is red (200, 0, 0, 40) until InRange is
            // set to true.
            UpdatePlaneColor();
        }

        private void UpdatePlaneColor()
        {
            PlaneColor = InRange ? new VisualColor(0, 100, 100, 40) : new VisualColor(200, 0, 0, 40);
        }
    }
}
