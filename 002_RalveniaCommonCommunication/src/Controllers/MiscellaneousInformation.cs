using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Safety zones of a robot and the operator dialog that a running program shows.
    /// </summary>
    public class MiscellaneousInformation : InformationBase
    {
        /// <summary>The most safety zones one robot holds.</summary>
        private const int MaxSafetyZones = 16;

        public MiscellaneousInformation(Communications handle) : base(handle) { }

        /// <summary>
        /// Reads the safety zones of a robot, one per array index from 1, until an index fails to
        /// read or parse. False when not even the first zone could be read.
        /// </summary>
        public bool ReadSafetyZoneConfiguration(int robotNumber, out SafetyZoneConfiguration[] configurations)
        {
            var zones = new List<SafetyZoneConfiguration>();
            for (int i = 1; i <= MaxSafetyZones; i++)
            {
                DataIDObj data = Handle.ReadDataID(ParameterDatabase.Dynamic_SafetyZoneConfiguration, robotNumber, 0, i);
                if (data.objStatusCode < 0 || !SafetyZoneConfiguration.TryParse(ParameterDatabase.Dynamic_SafetyZoneConfiguration, data.objDataValue.Trim('"'), out var zone))
                    break;
                zones.Add(zone);
            }

            configurations = zones.ToArray();
            return configurations.Length > 0;
        }

        /// <summary>Writes the zones in order, zone i to array index i + 1.</summary>
        public void UpdateSafetyZoneConfiguration(int robotNumber, SafetyZoneConfiguration[] configurations)
        {
            for (int i = 0; i < configurations.Length; i++)
            {
                Handle.SetDataID(ParameterDatabase.Dynamic_SafetyZoneConfiguration, robotNumber, 0, i + 1, configurations[i].ToString());
            }
        }

        /// <summary>
        /// Reads the dialog the controller is showing into <paramref name="properties"/>. The reply
        /// is "mode|title|button;button|label;label|value;value"; an empty or failed reply clears
        /// the dialog.
        /// </summary>
        public void ReadDialogConfiguration(DialogProperties properties)
        {
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.Dialog_Configuration);
            if (data.objStatusCode < 0 || string.IsNullOrEmpty(data.objDataValue))
            {
                properties.Clear();
                return;
            }

            string[] sections = data.objDataValue.Trim('"').Split('|');
            int.TryParse(sections[0], out int mode);
            properties.Update(
                (DialogMode)mode,
                sections.Length > 1 ? sections[1] : string.Empty,
                Items(sections, 2),
                Items(sections, 3),
                Items(sections, 4));
        }

        /// <summary>
        /// Answers the dialog: the button index followed by the field values, "index|value;value".
        /// </summary>
        public void SetDialogResponse(DialogProperties properties, int buttonIndex)
        {
            string response = buttonIndex + "|" + string.Join(";", properties.FieldValues);
            Handle.SetDataID(ParameterDatabase.Dialog_Response, "\"" + response + "\"");
        }

        private static string[] Items(string[] sections, int index)
        {
            return sections.Length > index && sections[index].Length > 0 ? sections[index].Split(';') : new string[0];
        }
    }
}
