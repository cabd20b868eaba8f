using System.Collections.Generic;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Force sensing: whether the controller supports it, and the force vectors it reports.
    /// </summary>
    public class ForceInformation : InformationBase
    {
        /// <summary>The most force vectors one robot reports.</summary>
        private const int MaxForceVectors = 8;

        public ForceInformation(Communications handle) : base(handle) { }

        /// <summary>True when the controller reports a force sensor; false on a failed read.</summary>
        public bool IsForceSupported
        {
            get
            {
                return Handle.ReadDataIDInt(ParameterDatabase.Amplifier_ForceSensorSupported, 0, 0, 0, out int value) && value != 0;
            }
        }

        /// <summary>
        /// Reads the force vectors of a robot, one per array index from 1, stopping at the first
        /// index that fails to read or parse.
        /// </summary>
        public ForceData[] ReadForces(int robotNumber)
        {
            var forces = new List<ForceData>();
            for (int i = 1; i <= MaxForceVectors; i++)
            {
                DataIDObj data = Handle.ReadDataID(ParameterDatabase.Amplifier_ForceVectors, robotNumber, 0, i);
                if (data.objStatusCode < 0 || !ForceData.TryParse(ParameterDatabase.Amplifier_ForceVectors, data.objDataValue.Trim('"'), out ForceData force))
                    break;
                forces.Add(force);
            }
            return forces.ToArray();
        }
    }
}
