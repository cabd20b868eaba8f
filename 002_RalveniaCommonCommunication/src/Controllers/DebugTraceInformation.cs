/*
 * Exposes the break-on-exception code list as an int array, stored on the controller as one
 * comma-separated string.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Core.Util;
	using Protocols.GplComm;

	using System.Linq;
	using System.Text;

	public class DebugTraceInformation : InformationBase
	{
		public int[] BreakExceptionCodes
		{
			get
			{
#pragma warning disable CS0618 // Type or member is obsolete
                // Empty entries are dropped, so "3,,7" reads as [3, 7]; each entry goes through
                // NumberUtils.ConvertToInteger.
                return Handle.ReadDataID(ParameterDatabase.DebugAndTrace_BreakOnExceptionCodes, 1).objDataValue.Split(new[]{ "," }, System.StringSplitOptions.RemoveEmptyEntries).Select(i => NumberUtils.ConvertToInteger(i)).ToArray();

#pragma warning restore CS0618 // Type or member is obsolete

            }
			set
			{
				// A null assignment is ignored and writes nothing; an empty array writes an empty
				// string.
				if (value == null)
					return;

				var builder = new StringBuilder();
				for (int n = 0; n < value.Length; n++)
				{
					builder.Append(StringUtils.ToString(value[n]));
					// The separator is skipped after the last element, so [3, 7] becomes "3,7".
					if (n < value.Length - 1)
						builder.Append(",");
				}

#pragma warning disable CS0618 // Type or member is obsolete
				Handle.SetDataID(ParameterDatabase.DebugAndTrace_BreakOnExceptionCodes, 1, 0, 0, builder.ToString());
#pragma warning restore CS0618 // Type or member is obsolete
			}
		}

		internal DebugTraceInformation(Communications handle) : base(handle)
		{
		}
	}
}
