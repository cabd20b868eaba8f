/*
 * Drives the controller's system-wide test speed and its jog state through data IDs on the shared
 * `Handle`. Jog mode, axis and robot are set through properties. `ServiceJogHeartbeat` writes the
 * jog speed and then raises the heartbeat flag, and `StopJogging` sets the speed back to zero.
 * Reads fall back to sentinels such as `Unknown`, -1 or an empty string where a failure is
 * checked.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
	public class SystemTaskInformation : InformationBase
	{
		/// <summary>
		/// Uses robot index -1. The read's success result is ignored, so the getter returns
		/// whatever the call leaves in `value`.
		/// </summary>
		public int SystemSpeed
		{
			get
			{
				int value;
				Handle.ReadDataIDInt(ParameterDatabase.DigitalIO_SystemWideTestSpeedInPercent,-1,0,0, out value);
				return value;
			}
			set
			{
				var valueStr = StringUtils.ToString(value);
				Handle.SetDataID(ParameterDatabase.DigitalIO_SystemWideTestSpeedInPercent,-1,0,0, valueStr);
			}
		}

		public int JogModeRobot
		{
			get
			{
				int value;
				Handle.ReadDataIDInt(ParameterDatabase.DigitalIO_JogRobot,-1,0,0, out value);
				return value;
			}
			set
			{
				var valueStr = StringUtils.ToString(value);
				Handle.SetDataID(ParameterDatabase.DigitalIO_JogRobot,-1,0,0, valueStr);
			}
		}

		/// <summary>
		/// A failed read gives `JogMode.Unknown`. Other integers are cast without a range check.
		/// The setter writes the enum's integer value.
		/// </summary>
		public JogMode JogModeState
		{
			get
			{
                int value;
				if (!Handle.ReadDataIDInt(ParameterDatabase.DigitalIO_JogMode,0,0,0, out value)) return JogMode.Unknown;
				return (JogMode)value;
			}
			set
			{
				int val = (int)value;
				Handle.SetDataID(ParameterDatabase.DigitalIO_JogMode,0,0,0, StringUtils.ToString(val));
			}
		}

		/// <summary>
		/// -1 means the read failed.
		/// </summary>
		public int JogModeAxis
		{
			get
			{
				int value;
				if (!Handle.ReadDataIDInt(ParameterDatabase.DigitalIO_JogAxis,0,0,0, out value)) return -1;
				return value;
			}
			set
			{
				Handle.SetDataID(ParameterDatabase.DigitalIO_JogAxis,0,0,0, StringUtils.ToString(value));
			}
		}

		/// <summary>
		/// A negative status gives an empty string rather than null.
		/// </summary>
		public string JogErrorStatus
		{
			get
			{
				var val = Handle.ReadDataID(ParameterDatabase.DigitalIO_JogErrorStatus, 0, 0, 0);
				if (val.objStatusCode < 0) return "";
				return val.objDataValue;
			}
		}

		internal SystemTaskInformation(Protocols.GplComm.Communications handle) : base(handle)
		{

		}

		/// <summary>
		/// Writes the speed before setting the heartbeat flag to "1", so the new speed is already
		/// stored when the flag changes.
		/// </summary>
		public void ServiceJogHeartbeat(int jogSpeed)
		{
			var jogSpeedStr = StringUtils.ToString(jogSpeed);
			Handle.SetDataID(ParameterDatabase.DigitalIO_JogSpeedInPercent, 0,0,0, jogSpeedStr);
			Handle.SetDataID(ParameterDatabase.DigitalIO_JogHeartbeat,0,0,0,"1");
		}

		/// <summary>
		/// Only the speed is written as "0"; the mode, axis and heartbeat values are left as they
		/// were.
		/// </summary>
		public void StopJogging()
		{
			Handle.SetDataID(ParameterDatabase.DigitalIO_JogSpeedInPercent,0,0,0, "0");
		}
	}
}
