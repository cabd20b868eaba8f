/*
 * Reads and writes controller parameters through the communications handle. String writes are
 * wrapped in double quotes, and typed reads convert the returned text with the type's
 * invariant-culture converter, reporting failure through a status code instead of an exception.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Protocols.GplComm;

	using System;

	public class CustomInformation : InformationBase
	{
		public CustomInformation(Communications handle) : base(handle)
		{
		}

		public void WriteDataIDStr(ParameterDatabase dataID, int unit1, int unit2, int arrayIdx, string value)
		{
			// Example: abc is sent as "abc" with the quotes included.
			string strValue = "\"" + value + "\"";
			Handle.SetDataID(dataID, unit1, unit2, arrayIdx, strValue);
		}

		public T ReadDataID<T>(ParameterDatabase dataID, int unit1, int unit2, int arrayIdx, ref int stt)
		{
            stt = 0;
            try
			{
#pragma warning disable CS0618 // Type or member is obsolete
                DataIDObj obj = Handle.ReadDataID(dataID, unit1, unit2, arrayIdx);
#pragma warning restore CS0618 // Type or member is obsolete
                return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(obj.objDataValue);
			}
			catch
			{
				// Any exception from the read or the conversion, such as text 1.5 read as int,
				// ends here: stt becomes -999 and default(T) is returned, while a good read leaves
				// stt at 0.
				stt = -999;
			}

            return default(T);
		}

        public T ReadDataID<T>(ParameterDatabase dataID, ref int stt)
        {
			return this.ReadDataID<T>(dataID, 0, 0, 0, ref stt);
        }
	}
}
