using System.Collections.Generic;
using System.Globalization;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Controller identity, robot count and the controller's error log.
    /// </summary>
    public class SystemInformation : InformationBase
    {
        public SystemInformation(Communications handle) : base(handle) { }

        public string ControllerName => Handle.ReadDataID(ParameterDatabase.System_ControllerName).objDataValue.Trim('"');

        /// <summary>The software version text, e.g. "2.170".</summary>
        public string ControllerVersion => Handle.ReadDataID(ParameterDatabase.System_SoftwareVersion).objDataValue.Trim('"');

        /// <summary>The number of robots; 0 when the read fails.</summary>
        public int NumberOfRobots
        {
            get
            {
                Handle.ReadDataIDInt(ParameterDatabase.System_NumberOfRobots, 0, 0, 0, out int value);
                return value;
            }
        }

        /// <summary>
        /// Reads the error log as one text line per entry ("date thread number: description").
        /// The version decides the field separator the controller uses.
        /// </summary>
        public string[] GetErrorMessages()
        {
            double.TryParse(ControllerVersion, NumberStyles.Any, CultureInfo.InvariantCulture, out double version);
            ErrorObj errors = Handle.GetErrorMessages("-a", 0, version);
            var lines = new List<string>();
            if (errors.objErrorDate == null)
                return lines.ToArray();

            for (int i = 0; i < errors.objErrorDate.Length; i++)
            {
                lines.Add(errors.objErrorNumber[i] == 0
                    ? (errors.objErrorDate[i] + " " + errors.objErrorDescription[i]).Trim()
                    : string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}: {3}", errors.objErrorDate[i], errors.objErrorThread[i], errors.objErrorNumber[i], errors.objErrorDescription[i]));
            }
            return lines.ToArray();
        }

        /// <summary>Empties the controller's error log.</summary>
        public void ClearErrorMessages()
        {
            Handle.SendCmd("ErrorLog -c");
        }
    }
}
