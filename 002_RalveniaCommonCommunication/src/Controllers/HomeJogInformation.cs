/*
 * Reads homing state and jog step sizes through the shared `Handle`; each member does one data-ID
 * read.
 */
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
	public class HomeJogInformation : InformationBase
	{
		/// <summary>
		/// Always queries robot 1, whatever robot the caller means. A failed read, or any value
		/// other than exactly 1, gives false.
		/// </summary>
		public bool IsHomed
		{
			get
			{
				int val;
				if (!Handle.ReadDataIDInt(ParameterDatabase.HomingAndJogging_RobotHomed, 1, 0, 0, out val)) return false;
				return val == 1;
			}
		}

		public HomeJogInformation(Protocols.GplComm.Communications handle) : base(handle) { }

		/// <summary>
		/// Returns the step size as a percentage; the read's success flag is not checked.
		/// </summary>
		public float ReadCartesianJogTickPercentage(int robotNumber)
		{
			float val;
			Handle.ReadDataIDSingle(ParameterDatabase.HomingAndJogging_JogTickWorldToolStepAsPercent, robotNumber, 0, 0, out val);
			return val;
		}

		public float ReadJointJogTickPercentage(int robotNumber)
		{
			float val;
			Handle.ReadDataIDSingle(ParameterDatabase.HomingAndJogging_JogTickJointStepAsPercent, robotNumber, 0, 0, out val);
			return val;
		}
	}
}
