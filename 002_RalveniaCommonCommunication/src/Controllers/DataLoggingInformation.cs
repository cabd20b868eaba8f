/*
 * Reads live motion data for one robot: Cartesian and tool poses, joint angles, the torque-control
 * joint mask and the trajectory generator state. Each getter does one data-ID read and accepts it
 * only when its status is exactly zero. It then decodes the reply into float arrays that are
 * wrapped in `GplTransform` or `GplJointPosition`. On failure the out value stays null, or a fixed
 * default is returned.
 */
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
	public class DataLoggingInformation : InformationBase
	{
		public DataLoggingInformation(Protocols.GplComm.Communications handle) : base(handle) { }

		/// <summary>
		/// The position must decode to exactly six floats. Any other count leaves `transform` null
		/// and returns false.
		/// </summary>
		public bool GetCartesianPosition(int robotNumber, out GplTransform transform)
		{
			transform = null;

			var dataIDObj = Handle.ReadDataID(ParameterDatabase.HomingAndJogging_ActualCartesianPositionInMmAndDeg, robotNumber, 0, 0);
			var success = dataIDObj.objStatusCode == 0;

			if (success)
			{
				float[] values;
				success = DecodeUtils.DecodeValues(dataIDObj.objDataValue, 6, out values);

				if (success)
				{
					transform = new GplTransform(values);
				}
			}

			return success;
		}

		/// <summary>
		/// Same rule as `GetCartesianPosition`: success needs status 0 and exactly six decoded
		/// values.
		/// </summary>
		public bool GetToolTransformation(int robotNumber, out GplTransform transform)
		{
			transform = null;

			var dataIDObj = Handle.ReadDataID(ParameterDatabase.HomingAndJogging_CurrentTool, robotNumber, 0, 0);
			var success = dataIDObj.objStatusCode == 0;

			if (success)
			{
				float[] values;
				success = DecodeUtils.DecodeValues(dataIDObj.objDataValue, 6, out values);

				if (success)
				{
					transform = new GplTransform(values);
				}
			}

			return success;
		}

		/// <summary>
		/// Unlike the pose getters, no value count is required, so the joint array length comes
		/// from whatever the controller returns.
		/// </summary>
		public bool GetJointPosition(int robotNumber, out GplJointPosition jointPosition)
		{
			jointPosition = null;

			var dataIDObj = Handle.ReadDataID(ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm, robotNumber, 0, 0);
			var success = dataIDObj.objStatusCode == 0;

			if (success)
			{
				float[] values;
				success = DecodeUtils.DecodeValues(dataIDObj.objDataValue, out values);

				if (success)
				{
					jointPosition = new GplJointPosition(values);
				}
			}

			return success;
		}

		/// <summary>
		/// Returns 0 when the read fails, so a failed read looks the same as a mask with no bits
		/// set.
		/// </summary>
		public int ReadTorqueControlJointMask(int robotNumber)
		{
			int value;

			if (!Handle.ReadDataIDInt(ParameterDatabase.HomingAndJogging_TorqueControlJointMask, robotNumber, 0, 0, out value))
			{
				return 0;
			}

			return value;
		}

		/// <summary>
		/// Falls back to `Halted` on a failed read. The integer is cast to the enum without a range
		/// check, so undefined values pass through.
		/// </summary>
		public TrajectoryGeneratorState GetTrajectoryGeneratorState(int robotNumber)
		{
			int value;

			if (!Handle.ReadDataIDInt(ParameterDatabase.HomingAndJogging_TrajectoryGeneratorState, robotNumber, 0, 0, out value))
			{
				return TrajectoryGeneratorState.Halted;
			}

			return (TrajectoryGeneratorState)value;
		}
	}
}
