/*
 * Reads amplifier and servo status for a robot controller through the shared `Handle` from
 * `InformationBase`, turning raw data-ID replies into simple values. Each member sends its own
 * reads and keeps nothing between calls. `IsServoReady` needs two reads to pass in turn. The
 * percentage methods decode comma-separated float lists from the reply and return false when the
 * controller reports a negative status.
 */
using System;
using System.Globalization;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
	public class AmplifierInformation : InformationBase
	{
		/// <summary>
		/// True only when the power state reads non-zero, the readiness reply has a non-negative
		/// status and text, and its first comma-separated token parses to a non-zero integer. For
		/// example, "1,0,0" gives true and "0,1" gives false.
		/// </summary>
		public bool IsServoReady
		{
			get
			{
				int value;
				Handle.ReadDataIDInt(ParameterDatabase.OperationModes_PowerState,-1,0,0, out value);

				if (value == 0)
				{
					return false;
				}

				var servoReadiness = Handle.ReadDataID(ParameterDatabase.ServoBoardDynamic_ServoModuleReadiness, 0, 0, 0);
				if (servoReadiness.objStatusCode < 0)
				{
					return false;
				}

				if (string.IsNullOrEmpty(servoReadiness.objDataValue))
				{
					return false;
				}

				string[] tokens = servoReadiness.objDataValue.Split(',');

				if (tokens.Length == 0)
				{
					return false;
				}

				int manifoldReady;

				// The invariant culture keeps parsing the same whatever the host's regional
				// settings are.
				if (!int.TryParse(tokens[0], NumberStyles.Any, CultureInfo.InvariantCulture, out manifoldReady))
				{
					return false;
				}

				return manifoldReady != 0;
			}
		}

		public AmplifierInformation(Protocols.GplComm.Communications handle) : base(handle)
		{

		}

		/// <summary>
		/// Each output element is 100 × brake value / rated value at the same index. For example,
		/// 2.5 over 5.0 gives 50. The output length follows the rated-torque array.
		/// </summary>
		public bool ReadMotorTorquePercentages(int robotNumber, out float[] values)
		{
			var ratedMotorTorqueInAmpsObj = Handle.ReadDataID(ParameterDatabase.AmplifierBaseline_RMSRatedMotorTorque, robotNumber, 0, 0);
			var brakePulseTimeConfigurationObj = Handle.ReadDataID(ParameterDatabase.AmplifierBaseline_BrakePulseTimeConfiguration, robotNumber, 0, 0);

			bool success;

			// If either read fails, the method returns false and `values` is an empty array, never
			// null.
			if (ratedMotorTorqueInAmpsObj.objStatusCode < 0 || brakePulseTimeConfigurationObj.objStatusCode < 0)
			{
				success = false;
				values = new float[0];
			}
			else
			{
				success = true;
				float[] ratedMotorTorqueInAmps;
				float[] brakePulseTimeConfiguration;

				DecodeUtils.DecodeValues(ratedMotorTorqueInAmpsObj.objDataValue,
					out ratedMotorTorqueInAmps);

				DecodeUtils.DecodeValues(brakePulseTimeConfigurationObj.objDataValue,
					out brakePulseTimeConfiguration);

				values = new float[ratedMotorTorqueInAmps.Length];

				for (int i = 0; i < values.Length; i++)
				{
					values[i] = 100.0f * (brakePulseTimeConfiguration[i] / ratedMotorTorqueInAmps[i]);
				}
			}

			return success;
		}

		/// <summary>
		/// The reply is decoded into `values` before the status check, so `values` is filled even
		/// when the method returns false.
		/// </summary>
		public bool ReadDutyCyclePercentages(int robotNumber, out float[] values)
		{
			var dutyCyclePercentage = Handle.ReadDataID(ParameterDatabase.Amplifier_DutyCycle,robotNumber,0,0);

			DecodeUtils.DecodeValues(dutyCyclePercentage.objDataValue, out values);

			if (dutyCyclePercentage.objStatusCode < 0)
				return false;

			return true;
		}
	}
}
