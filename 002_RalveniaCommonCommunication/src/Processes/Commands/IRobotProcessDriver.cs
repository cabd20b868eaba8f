/*
 * Declares a robot driver that reads the position either as a Cartesian transform plus the tool
 * transform or as joints, and switches power.
 */
using System.Runtime.CompilerServices;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Commands
{
    public interface IRobotProcessDriver
    {
        bool IsActive { get; }

        bool GetPosition(out GplTransform position, out GplTransform toolTransform);

        bool GetPosition(out Controllers.GplJointPosition position);

        void ChangePowerState(bool enable);
    }
}
