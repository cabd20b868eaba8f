/*
 * Reads and writes speed limits for one robot through single data-ID accesses on the shared
 * `Handle`. One data ID holds the two safety-zone limits, told apart by the last index: 0 holds Z
 * and 1 holds XY.
 */
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
	public class DynamicInformation : InformationBase
	{
		public DynamicInformation(Protocols.GplComm.Communications handle) : base(handle) { }

		/// <summary>
		/// Reads element 1 of the parameter; the read's success result is not examined.
		/// </summary>
		public float ReadMaxCartesianSpeed(int robotNumber)
		{
			float val;
			Handle.ReadDataIDSingle(ParameterDatabase.Dynamic_OneHundredPercentCartesianSpeed, robotNumber, 0, 1, out val);
			return val;
		}

		public float ReadMaxJointSpeed(int robotNumber, int axis)
		{
			float val;
			Handle.ReadDataIDSingle(ParameterDatabase.Dynamic_OneHundredPercentJointSpeed, robotNumber, 0, axis, out val);
			return val;
		}


		/// <summary>
		/// Both outputs start at 0. It stops at the first failed read, so when it returns false,
		/// `maxXYSpeed` may not have been read.
		/// </summary>
		public bool ReadSafetyZoneMaxSpeeds(int robotNumber, out int maxZSpeed, out int maxXYSpeed)
		{
			maxZSpeed = 0;
			maxXYSpeed = 0;

			if (!Handle.ReadDataIDInt(ParameterDatabase.Dynamic_CertifigedSafetyZoneMaximum_Z_XY_Speed, robotNumber, 0, 0, out maxZSpeed))
			{
				return false;
			}

			if (!Handle.ReadDataIDInt(ParameterDatabase.Dynamic_CertifigedSafetyZoneMaximum_Z_XY_Speed, robotNumber, 0, 1, out maxXYSpeed))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes Z first and then XY as two separate writes, without checking either result.
		/// </summary>
		public void SetSafetyZoneMaxSpeeds(int robotNumber, int maxZSpeed, int maxXYSpeed)
		{
			Handle.SetDataID(ParameterDatabase.Dynamic_CertifigedSafetyZoneMaximum_Z_XY_Speed, robotNumber, 0, 0, StringUtils.ToString(maxZSpeed));
			Handle.SetDataID(ParameterDatabase.Dynamic_CertifigedSafetyZoneMaximum_Z_XY_Speed, robotNumber, 0, 1, StringUtils.ToString(maxXYSpeed));
		}
	}
}
