/*
 * Declares the per-robot context that holds a robot descriptor together with its joint position,
 * tool transform and base transform, and converts positions between joint and Cartesian form for
 * that robot. It raises INotifyPropertyChanged notifications and four plain events around
 * descriptor changes, repositioning and rail moves. The conversion and range methods return a
 * Boolean beside their out results.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Controllers.Context
{
    public interface IRobotDescriptorContext : INotifyPropertyChanged
    {
        /// <summary>
        /// DescriptorChanging and DescriptorChanged carry plain EventArgs, so handlers must read
        /// the new descriptor from the context itself.
        /// </summary>
        event EventHandler<EventArgs> DescriptorChanging;

        event EventHandler<EventArgs> DescriptorChanged;

        event EventHandler<EventArgs> RobotRepositioned;

        event EventHandler<EventArgs> RailMoved;

        RobotDescriptor RobotDescriptor { get; set; }

        bool IsValid { get; }

        GplJointPosition RobotPosition { get; set; }

        GplTransform ToolTransformation { get; set; }

        String CustomHeadResourceIdentifier { get; set; }
        String CustomGripperResourceIdentifier { get; set; }

        /// <summary>
        /// BaseTransformation and RobotConfiguration have no setter here; only RobotDescriptor,
        /// RobotPosition, ToolTransformation and the two resource identifiers can be set through
        /// this interface.
        /// </summary>
        GplTransform BaseTransformation { get; }

        Int32 RobotConfiguration { get; }

        Boolean GetCurrentCartesianPosition(out GplTransform transform);

        Boolean GetCurrentCartesianFlangePosition(out GplTransform transform);

        GplTransform GetDefaultToolOffset();

        bool ToJointPosition(GplTransform transform, out GplJointPosition jointPosition);

        /// <summary>
        /// These overloads add an explicit configuration number, and the second one also adds an
        /// out error code; the shortest overload takes neither.
        /// </summary>
        bool ToJointPosition(GplTransform transform, int configuration, out GplJointPosition jointPosition);
        bool ToJointPosition(GplTransform transform, int configuration, out GplJointPosition jointPosition, out int errorCode);

        bool ToCartesianPosition(GplJointPosition jointPosition, out GplTransform transform);

        bool ToCartesianPosition(GplJointPosition jointPosition, out GplTransform transform, out int configuration);

        bool IsInRange(GplJointPosition jointPosition);

        /// <summary>
        /// This overload also returns an integer axis mask and a text form of it through out
        /// parameters.
        /// </summary>
        bool IsInRange(GplJointPosition jointPosition, out int outOfRangeAxisMask, out string bitText);

        void RepositionRobot(GplJointPosition position);

        void Update(IRobotDescriptorContext context);
    }
}
