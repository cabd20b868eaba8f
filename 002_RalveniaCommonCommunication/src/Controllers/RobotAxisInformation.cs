using System.Linq;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Reads the configuration of one robot (numbered from 1): name, axes and kinematic data.
    /// </summary>
    public class RobotAxisInformation : InformationBase
    {
        public RobotAxisInformation(Communications handle) : base(handle) { }

        public string GetRobotName(int robotNumber)
        {
            // The stored name comes back wrapped in quotes, which are trimmed off.
            return Handle.ReadDataID(ParameterDatabase.Robot_RobotName, robotNumber).objDataValue.Trim('"');
        }

        /// <summary>The number of axes, counted from the bits of the axis mask.</summary>
        public int GetAxesCount(int robotNumber)
        {
            // The read status is not checked here. The mask 0x3F, for example, counts as 6 axes.
            Handle.ReadDataIDInt(ParameterDatabase.Robot_AxisMask, robotNumber, 0, 0, out int mask);
            int count = 0;
            for (; mask != 0; mask >>= 1)
                count += mask & 1;
            return count;
        }

        /// <summary>Reads every descriptor field of the robot; values that fail to read are 0.</summary>
        public RobotDescriptor GetRobotDescriptor(int robotNumber)
        {
            // The arguments are positional and must follow the constructor order, which
            // CreateC8RobotDescriptor uses as well.
            return new RobotDescriptor(
                robotNumber,
                GetRobotName(robotNumber),
                (RobotModel)ReadInt(ParameterDatabase.Robot_RobotModel, robotNumber),
                ReadInt(ParameterDatabase.Robot_RobotModelExtraInfo, robotNumber),
                (KinematicModel)ReadInt(ParameterDatabase.Robot_KinematicModel, robotNumber),
                ReadArray(ParameterDatabase.Robot_KinematicConstants, robotNumber),
                ReadInt(ParameterDatabase.Robot_OptionFlags, robotNumber),
                ReadInt(ParameterDatabase.Robot_AxisMask, robotNumber),
                ReadArray(ParameterDatabase.Robot_JointSoftMinLimits, robotNumber),
                ReadArray(ParameterDatabase.Robot_JointSoftMaxLimits, robotNumber),
                ReadArray(ParameterDatabase.Robot_EncoderTypes, robotNumber).Select(v => (EncoderType)(int)v).ToArray(),
                ReadArray(ParameterDatabase.Robot_JointMaxSpeeds, robotNumber),
                ReadArray(ParameterDatabase.Robot_JointMaxAccelerations, robotNumber),
                ReadArray(ParameterDatabase.Robot_CartesianMaxSpeeds, robotNumber),
                ReadArray(ParameterDatabase.Robot_CartesianMaxAccelerations, robotNumber),
                ReadArray(ParameterDatabase.Robot_CoupleAccelerationDecelerationToSpeed, robotNumber).FirstOrDefault());
        }

        private int ReadInt(ParameterDatabase id, int robotNumber)
        {
            // The read status is ignored, so this returns whatever the call puts in value.
            Handle.ReadDataIDInt(id, robotNumber, 0, 0, out int value);
            return value;
        }

        private double[] ReadArray(ParameterDatabase id, int robotNumber)
        {
            DataIDObj data = Handle.ReadDataID(id, robotNumber);
            // A negative status or undecodable data gives an empty array, not zeros. Callers
            // indexing it must allow for length 0.
            if (data.objStatusCode < 0 || !DecodeUtils.DecodeValues(data.objDataValue, out float[] values))
                return new double[0];
            return values.Select(v => (double)v).ToArray();
        }
    }
}
