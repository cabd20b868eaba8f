/*
 * Extension methods on Communications that read and write one controller parameter each. Every
 * call fills a fresh DataIDObj with the parameter id from ParameterDatabase, and optionally two
 * unit numbers, an array index and a value. The object then goes by ref to DataIdGet or DataIdPut.
 * Results are read back from that same object. The int and float readers build on the
 * four-argument ReadDataID and add status checking and invariant-culture parsing.
 */
using Ralvenia.Common.Communication.Protocols.GplComm;
using System.Globalization;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Provides helper methods for lower-level protocol communication.
    /// </summary>
    internal static class CommunicationExtensions
    {
        internal static DataIDObj ReadDataID(this Communications handle, ParameterDatabase opcode)
        {
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            // The object is passed by ref, so the reply's value and status come back in the same
            // instance that is returned to the caller.
            handle.DataIdGet(ref data);
            return data;
        }

        internal static DataIDObj ReadDataID(this Communications handle, ParameterDatabase opcode, int unit1)
        {
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            data.objDataUnit1 = unit1;
            handle.DataIdGet(ref data);
            return data;
        }

        internal static DataIDObj ReadDataID(this Communications handle, ParameterDatabase opcode, int unit1, int unit2, int arrayIndex)
        {
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            data.objDataUnit1 = unit1;
            data.objDataUnit2 = unit2;
            data.objArrayIdx = arrayIndex;
            handle.DataIdGet(ref data);
            return data;
        }

        internal static bool ReadDataIDInt(this Communications handle, ParameterDatabase opcode, int unit1, int unit2, int arrayIndex, out int value)
        {
            bool valid = false;
            value = 0;
            DataIDObj data = handle.ReadDataID(opcode, unit1, unit2, arrayIndex);
            // A negative status code counts as failure, so parsing is skipped and the method
            // returns false with value left at 0.
            if (data.objStatusCode >= 0)
            {
                int outVal;
                // NumberStyles.Any with the invariant culture allows thousands separators, so
                // "1,234" parses to 1234. A null or non-numeric reply makes TryParse return false.
                valid = int.TryParse(data.objDataValue, NumberStyles.Any, CultureInfo.InvariantCulture, out outVal);
                if (valid)
                {
                    value = outVal;
                }
            }
            return valid;
        }

        internal static bool ReadDataIDSingle(this Communications handle, ParameterDatabase opcode, int unit1, int unit2, int arrayIndex, out float value)
        {
            bool valid = false;
            value = 0;
            DataIDObj data = handle.ReadDataID(opcode, unit1, unit2, arrayIndex);
            if (data.objStatusCode >= 0)
            {
                float outVal;
                // Exponents are also accepted, so "1.5e3" gives 1500. The status and parsing rules
                // are the same as in ReadDataIDInt.
                valid = float.TryParse(data.objDataValue, NumberStyles.Any, CultureInfo.InvariantCulture, out outVal);
                if (valid)
                {
                    value = outVal;
                }
            }
            return valid;
        }

        internal static void SetDataID(this Communications handle, ParameterDatabase opcode, string value)
        {
            // Only the id and the value are set here; the unit numbers and array index keep
            // DataIDObj's own defaults.
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            data.objDataValue = value;
            handle.DataIdPut(ref data);
        }

        internal static void SetDataID(this Communications handle, ParameterDatabase opcode, int unit1, int unit2, int arrayIndex, string value)
        {
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            data.objDataUnit1 = unit1;
            data.objDataUnit2 = unit2;
            data.objArrayIdx = arrayIndex;
            data.objDataValue = value;
            handle.DataIdPut(ref data);
        }

        internal static int SetDataID(this Communications handle, ParameterDatabase opcode, int unit1, int unit2, int arrayIndex, string value, out string statusDescrption)
        {
            DataIDObj data = new DataIDObj();
            data.objDataID = (int)opcode;
            data.objDataUnit1 = unit1;
            data.objDataUnit2 = unit2;
            data.objArrayIdx = arrayIndex;
            data.objDataValue = value;
            handle.DataIdPut(ref data);
            // The status fields are read after DataIdPut fills them. This lets callers see a
            // rejected write, which the void overloads discard.
            statusDescrption = data.objStatusDesc;
            return data.objStatusCode;
        }
    }
}
