// Stand-in for the robot controller: the state its command, event, FTP and TCS ports answer from.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Util;

namespace DeviceStandIn.Controller
{
	/// <summary>
	/// One controller with one robot: parameters, signals, the robot's position, loaded projects,
	/// threads, breakpoints, globals, the error log and the data logger, and the files under its
	/// folder (the controller's "/"). No program is interpreted: a started thread runs until it is
	/// stopped. Every member takes the one lock, so the ports may call from any thread.
	/// </summary>
	public sealed partial class ControllerState
	{
		public const int UnknownCommand = -2805;
		public const int InvalidArgument = -2806;
		public const int UnknownParameter = -1101;
		public const int PowerNotEnabled = -1046;
		public const int NotHomed = -1021;
		public const int UnknownProject = -743;
		public const int UnknownThread = -744;
		public const int UnknownVariable = -745;
		public const int NoDataLogged = -1530;

		private const string ControllerName = "Stand-in Controller";
		private const string SoftwareVersion = "2.170";
		private const int OutputCount = 8;
		private const int InputStart = 10001;
		private const int SoftSignalStart = 20001;
		private const int SoftSignalCount = 16;

		private readonly object lockObject = new object();
		private readonly ParameterStore parameters = new ParameterStore();
		private readonly Dictionary<int, int> signals = new Dictionary<int, int>();
		private readonly KinematicService kinematics = new KinematicService();
		private readonly RobotDescriptor robot;
		private readonly Dictionary<string, string> projects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<ThreadEntry> threads = new List<ThreadEntry>();
		private readonly List<BreakEntry> breakpoints = new List<BreakEntry>();
		private readonly Dictionary<string, string> globals = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> errorLog = new List<string>();
		private double[] joints;
		private GplTransform cartesian;
		private int nextBreakNumber = 1;

		/// <summary>Raised with a thread name and a line of its output.</summary>
		public event Action<string, string> OutputWritten;

		/// <summary>Raised with the power state code and its text when power changes.</summary>
		public event Action<int, string> PowerChanged;

		public string Folder { get; }

		public ControllerState(string folder)
		{
			Folder = folder;
			foreach (string path in new[] { "flash/projects/memory", "flash/config", "flash/pv", "flash/sys" })
				Directory.CreateDirectory(Path.Combine(folder, path));

			robot = SolverPRRR.CreatePF400RobotDescriptor(PF400ZColumnLength.Short, PF400Size.Standard, PF400TransverseLength.None, PF400TransverseMount.Standard, PF400Head.SingleHead23N);
			joints = new[] { 300.0, 20.0, 70.0, -30.0, 100.0 }.Take(robot.JointCount).ToArray();
			cartesian = kinematics.ForwardKinematics(robot, new GplTransform(), kinematics.GetDefaultTool(robot), joints);
			Seed();
		}

		/// <summary>Fills the parameter database with the controller, its robot and the logger's slots.</summary>
		private void Seed()
		{
			parameters.Set(ParameterDatabase.System_ControllerName, ControllerName);
			parameters.Set(ParameterDatabase.System_SoftwareVersion, SoftwareVersion);
			parameters.Set(ParameterDatabase.System_NumberOfRobots, "1");
			parameters.Set(ParameterDatabase.Robot_RobotName, "Robot 1");
			parameters.Set(ParameterDatabase.Robot_RobotModel, ((int)robot.RobotModel).ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.Robot_RobotModelExtraInfo, robot.RobotModelExtraInfo.ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.Robot_KinematicModel, ((int)robot.KinematicModel).ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.Robot_KinematicConstants, ParameterStore.Join(robot.KinematicConstants));
			parameters.Set(ParameterDatabase.Robot_OptionFlags, robot.OptionFlags.ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.Robot_AxisMask, robot.AxisMask.ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.Robot_JointSoftMinLimits, ParameterStore.Join(robot.JointSoftMinimumLimits));
			parameters.Set(ParameterDatabase.Robot_JointSoftMaxLimits, ParameterStore.Join(robot.JointSoftMaximumLimits));
			parameters.Set(ParameterDatabase.Robot_EncoderTypes, ParameterStore.Join(robot.EncoderTypes.Select(e => (double)(int)e)));
			parameters.Set(ParameterDatabase.Robot_JointMaxSpeeds, ParameterStore.Join(robot.JointMaxSpeeds));
			parameters.Set(ParameterDatabase.Robot_JointMaxAccelerations, ParameterStore.Join(robot.JointMaxAccelerations));
			parameters.Set(ParameterDatabase.Robot_CartesianMaxSpeeds, ParameterStore.Join(robot.CartesianMaxSpeeds));
			parameters.Set(ParameterDatabase.Robot_CartesianMaxAccelerations, ParameterStore.Join(robot.CartesianMaxAccelerations));
			parameters.Set(ParameterDatabase.Robot_CoupleAccelerationDecelerationToSpeed, ParameterStore.Format(robot.CoupleAccelerationDecelerationToSpeedFactor));

			parameters.Set(ParameterDatabase.OperationModes_PowerEnable, "0");
			parameters.Set(ParameterDatabase.OperationModes_AutomaticExecutionMode, "0");
			parameters.Set(ParameterDatabase.OperationModes_ActualAutomaticExecutionMode, "0");
			parameters.Set(ParameterDatabase.OperationModes_AutoStartAutoExecuteMode, "0");
			parameters.Set(ParameterDatabase.OperationModes_AutoStartAGPLProject, "0");
			parameters.Set(ParameterDatabase.OperationModes_AutoStartGPLProjectFile, string.Empty);
			parameters.Set(ParameterDatabase.OperationModes_AutoHomeAtStartup, "0");
			parameters.Set(ParameterDatabase.OperationModes_AutomaticPowerOn, "0");
			parameters.Set(ParameterDatabase.OperationModes_JogModeEnable, "0");
			parameters.Set(ParameterDatabase.OperationModes_PerformHoming, "0");
			SetPowerParameters(false);

			parameters.Set(ParameterDatabase.NetworkSettings_LocalIPAddress, "127.0.0.1");
			parameters.Set(ParameterDatabase.NetworkSettings_IPSubnetMask, "255.0.0.0");
			parameters.Set(ParameterDatabase.NetworkSettings_IPGatewayAddress, "0.0.0.0");
			parameters.Set(ParameterDatabase.NetworkSettings_EthernetStatistics, "0,0,0,0");
			parameters.Set(ParameterDatabase.NetworkSettings_VisionServerIPAddress, "127.0.0.2");

			parameters.Set(ParameterDatabase.DigitalIO_GenAIOInputs, "0,0,0,0");
			parameters.Set(ParameterDatabase.DigitalIO_GenAIOOutputs, "0,0,0,0,0,0");
			parameters.Set(ParameterDatabase.DigitalIO_ForceDIOOnOrOff, string.Empty);
			parameters.Set(ParameterDatabase.DigitalIO_SystemWideTestSpeedInPercent, "50");
			parameters.Set(ParameterDatabase.DigitalIO_JogMode, "0");
			parameters.Set(ParameterDatabase.DigitalIO_JogRobot, "1");
			parameters.Set(ParameterDatabase.DigitalIO_JogAxis, "1");
			parameters.Set(ParameterDatabase.DigitalIO_JogSpeedInPercent, "0");
			parameters.Set(ParameterDatabase.DigitalIO_JogHeartbeat, "0");
			parameters.Set(ParameterDatabase.DigitalIO_JogErrorStatus, string.Empty);
			for (int i = 1; i <= OutputCount; i++)
			{
				signals[i] = 0;
				signals[InputStart + i - 1] = 0;
			}
			for (int i = 0; i < SoftSignalCount; i++)
				signals[SoftSignalStart + i] = 0;

			parameters.Set(ParameterDatabase.Dynamic_OneHundredPercentJointSpeed, ParameterStore.Join(robot.JointMaxSpeeds));
			parameters.Set(ParameterDatabase.Dynamic_OneHundredPercentCartesianSpeed, ParameterStore.Join(robot.CartesianMaxSpeeds));

			parameters.Set(ParameterDatabase.HomingAndJogging_RobotHomed, "0");
			parameters.Set(ParameterDatabase.HomingAndJogging_JogTickJointStepAsPercent, "0.01");
			parameters.Set(ParameterDatabase.HomingAndJogging_JogTickWorldToolStepAsPercent, "0.01");
			parameters.Set(ParameterDatabase.HomingAndJogging_CurrentTool, ParameterStore.Join(kinematics.GetDefaultTool(robot).ToArray()));
			parameters.Set(ParameterDatabase.HomingAndJogging_TorqueControlJointMask, "0");
			parameters.Set(ParameterDatabase.HomingAndJogging_TrajectoryGeneratorState, ((int)TrajectoryGeneratorState.Idle).ToString(CultureInfo.InvariantCulture));

			string perAxis = string.Join(",", Enumerable.Repeat("1", robot.JointCount));
			parameters.Set(ParameterDatabase.AmplifierBaseline_RMSRatedMotorTorque, perAxis);
			parameters.Set(ParameterDatabase.AmplifierBaseline_BrakePulseTimeConfiguration, string.Join(",", Enumerable.Repeat("0", robot.JointCount)));
			parameters.Set(ParameterDatabase.Amplifier_DutyCycle, string.Join(",", Enumerable.Repeat("0", robot.JointCount)));
			parameters.Set(ParameterDatabase.ServoBoardDynamic_ServoModuleReadiness, "1," + perAxis);
			parameters.Set(ParameterDatabase.Amplifier_ForceSensorSupported, "0");

			parameters.Set(ParameterDatabase.DebugAndTrace_BreakOnExceptionCodes, string.Empty);

			parameters.Set(ParameterDatabase.DataLogger_DataLoggerEnable, "0");
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerIntervalInSec, "0.01");
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerMaxTimeInSec, "10");
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerTrigger1, "0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0");
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerTriggerConstant1, "0");
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerCommentText, string.Empty);
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerLoadCommand, "0");
			// The data logger's collection slots, which DataLoggerInformation reads by number.
			for (int slot = DataLogFirstSlot; slot <= DataLogLastSlot; slot++)
				parameters.Set(slot, 1, 0, 0, "0, 0, 0, 0");
			// Written (empty) by Communications.ThreadStopAll before "Stop -a".
			parameters.Set(1700, 1, 0, 1, string.Empty);
		}

		#region Parameters

		/// <summary>The reply to "PD id,u1,u2,idx".</summary>
		public ControllerReply ReadParameter(int id, int unit, int unit2, int index)
		{
			lock (lockObject)
			{
				if (!TryRead(id, unit, unit2, index, out string value))
					return ControllerReply.Error(UnknownParameter, "Invalid data ID");
				return ControllerReply.Success(ParameterLine(id, unit, unit2, index, value));
			}
		}

		/// <summary>The reply to "PC(id,u1,u2,idx)=value": the write, then the value read back.</summary>
		public ControllerReply WriteParameter(int id, int unit, int unit2, int index, string value)
		{
			lock (lockObject)
			{
				if (!parameters.Contains(id) && !Enum.IsDefined(typeof(ParameterDatabase), id))
					return Error(UnknownParameter, "Invalid data ID", string.Empty);

				ControllerReply refused = Write((ParameterDatabase)id, unit, unit2, index, value);
				if (refused != null)
					return refused;
				TryRead(id, unit, unit2, index, out string stored);
				return ControllerReply.Success(ParameterLine(id, unit, unit2, index, stored ?? value));
			}
		}

		private static string ParameterLine(int id, int unit, int unit2, int index, string value)
		{
			string description = Enum.IsDefined(typeof(ParameterDatabase), id) ? ((ParameterDatabase)id).ToString() : "Parameter " + id;
			bool numeric = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},\"{4}\"={5}", id, unit, unit2, index, description, numeric ? value : "\"" + value + "\"");
		}

		/// <summary>Values kept elsewhere (signals, position, logger status) are read from there.</summary>
		private bool TryRead(int id, int unit, int unit2, int index, out string value)
		{
			value = null;
			switch ((ParameterDatabase)id)
			{
				case ParameterDatabase.DigitalIO_GenDIOOutputs:
					if (ParameterStore.Unit(unit) != DigitalIOInformation.LOCAL_SIGNALS)
						return false;
					value = SignalList(1, OutputCount);
					return true;
				case ParameterDatabase.DigitalIO_GenDIOInputs:
					if (ParameterStore.Unit(unit) != DigitalIOInformation.LOCAL_SIGNALS)
						return false;
					value = SignalList(InputStart, OutputCount);
					return true;
				case ParameterDatabase.DigitalIO_SoftDIOSignals:
					value = SignalList(SoftSignalStart, SoftSignalCount);
					return true;
				case ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm:
					value = index > 0 ? ParameterStore.Format(joints[Math.Min(index, joints.Length) - 1]) : ParameterStore.Join(joints);
					return true;
				case ParameterDatabase.HomingAndJogging_ActualCartesianPositionInMmAndDeg:
					value = index > 0 ? ParameterStore.Format(cartesian.ToArray()[Math.Min(index, 6) - 1]) : ParameterStore.Join(cartesian.ToArray());
					return true;
				case ParameterDatabase.DataLogger_DataLoggerInfo:
					value = DataLoggerStatusText();
					return true;
			}
			return parameters.TryGet(id, unit, unit2, index, out value);
		}

		/// <summary>Writes that change more than the value itself; null when the write is taken.</summary>
		private ControllerReply Write(ParameterDatabase id, int unit, int unit2, int index, string value)
		{
			switch (id)
			{
				case ParameterDatabase.OperationModes_PowerEnable:
					SetPower(value.Trim() != "0");
					return null;
				case ParameterDatabase.OperationModes_PerformHoming:
					if (!IsPowerOn)
						return Error(PowerNotEnabled, "Power not enabled", string.Empty);
					parameters.Set(ParameterDatabase.HomingAndJogging_RobotHomed, "1");
					return null;
				case ParameterDatabase.DigitalIO_ForceDIOOnOrOff:
					return ForceSignal(value);
				case ParameterDatabase.DigitalIO_JogHeartbeat:
					return JogStep();
				case ParameterDatabase.DataLogger_DataLoggerLoadCommand:
					return LoadDataLogger(value.Trim() != "0");
				case ParameterDatabase.DataLogger_DataLoggerEnable:
					EnableDataLogger(value.Trim() != "0");
					return null;
				case ParameterDatabase.HomingAndJogging_CurrentTool:
					parameters.Set((int)id, unit, unit2, index, value);
					cartesian = kinematics.ForwardKinematics(robot, new GplTransform(), CurrentTool(), joints);
					return null;
				case ParameterDatabase.System_ParameterDatabaseSave:
					File.WriteAllLines(Path.Combine(Folder, "flash/config/pdb.txt"), parameters.Lines());
					return null;
			}
			parameters.Set((int)id, unit, unit2, index, value);
			return null;
		}

		#endregion

		#region Power, homing and jogging

		private bool IsPowerOn => parameters.GetInt(ParameterDatabase.OperationModes_PowerEnable) != 0;

		private void SetPower(bool enable)
		{
			bool changed = enable != IsPowerOn;
			parameters.Set(ParameterDatabase.OperationModes_PowerEnable, enable ? "1" : "0");
			SetPowerParameters(enable);
			if (!enable)
				parameters.Set(ParameterDatabase.DigitalIO_JogSpeedInPercent, "0");
			if (changed)
			{
				PowerAutoExecStates state = (PowerAutoExecStates)parameters.GetInt(ParameterDatabase.OperationModes_PowerAutoExecuteState);
				PowerChanged?.Invoke((int)state, state.ToString());
			}
		}

		private void SetPowerParameters(bool enable)
		{
			PowerStates power = enable ? PowerStates.AutoModeWaiting : PowerStates.PowerOffWaitPowerSignalAssertion;
			PowerAutoExecStates state = enable ? PowerAutoExecStates.GPLReady : PowerAutoExecStates.PowerOffWaitPowerSignalAssertion;
			parameters.Set(ParameterDatabase.OperationModes_PowerState, ((int)power).ToString(CultureInfo.InvariantCulture));
			parameters.Set(ParameterDatabase.OperationModes_PowerAutoExecuteState, ((int)state).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>The tool the Cartesian position is of, as last written.</summary>
		private GplTransform CurrentTool() => new GplTransform(Enumerable.Range(1, 6).Select(i => parameters.GetDouble(ParameterDatabase.HomingAndJogging_CurrentTool, i)).ToArray());

		/// <summary>
		/// One jog heartbeat: the selected joint (joint mode) or Cartesian axis (world or tool mode)
		/// moves by its jog tick at the jog speed, the other position following by the robot's
		/// kinematics. A move outside the robot's range is refused and reported as the jog error.
		/// </summary>
		private ControllerReply JogStep()
		{
			int speed = parameters.GetInt(ParameterDatabase.DigitalIO_JogSpeedInPercent);
			var mode = (JogMode)parameters.GetInt(ParameterDatabase.DigitalIO_JogMode);
			int axis = parameters.GetInt(ParameterDatabase.DigitalIO_JogAxis);
			if (speed == 0 || axis < 1 || parameters.GetInt(ParameterDatabase.OperationModes_JogModeEnable) == 0)
				return null;
			if (!IsPowerOn)
				return Error(PowerNotEnabled, "Power not enabled", string.Empty);
			if (parameters.GetInt(ParameterDatabase.HomingAndJogging_RobotHomed) == 0)
				return Error(NotHomed, "Robot not homed", string.Empty);

			GplTransform tool = CurrentTool();
			string error = string.Empty;
			if (mode == JogMode.Joint && axis <= joints.Length)
			{
				double step = parameters.GetDouble(ParameterDatabase.Dynamic_OneHundredPercentJointSpeed, axis) * speed / 100.0
					* parameters.GetDouble(ParameterDatabase.HomingAndJogging_JogTickJointStepAsPercent, 0);
				double[] moved = joints.ToArray();
				moved[axis - 1] += step;
				if (kinematics.InRange(robot, moved) == 0)
				{
					joints = moved;
					cartesian = kinematics.ForwardKinematics(robot, new GplTransform(), tool, joints);
				}
				else
					error = "Joint out of range";
			}
			else if ((mode == JogMode.World || mode == JogMode.Tool) && axis <= 6)
			{
				double step = parameters.GetDouble(ParameterDatabase.Dynamic_OneHundredPercentCartesianSpeed, 1) * speed / 100.0
					* parameters.GetDouble(ParameterDatabase.HomingAndJogging_JogTickWorldToolStepAsPercent, 0);
				double[] delta = new double[6];
				delta[axis - 1] = step;
				GplTransform target;
				if (mode == JogMode.World)
					target = new GplTransform(cartesian.ToArray().Zip(delta, (a, b) => a + b).ToArray());
				else
					target = cartesian * new GplTransform(delta);
				double[] solved = joints.ToArray();
				int configuration = kinematics.GetConfiguration(robot, tool, joints);
				if (kinematics.InverseKinematics(robot, new GplTransform(), tool, target, configuration, ref solved) == 0 && kinematics.InRange(robot, solved) == 0)
				{
					joints = solved;
					cartesian = kinematics.ForwardKinematics(robot, new GplTransform(), tool, joints);
				}
				else
					error = "Position out of range";
			}
			parameters.Set(ParameterDatabase.DigitalIO_JogErrorStatus, error);
			return null;
		}

		#endregion

		#region Signals

		private string SignalList(int start, int count)
		{
			return string.Join(",", Enumerable.Range(start, count).Select(n => signals[n].ToString(CultureInfo.InvariantCulture)));
		}

		/// <summary>"signal,state": 1 forces on, -1 forces off, 0 ends the force (an input goes back to off).</summary>
		private ControllerReply ForceSignal(string value)
		{
			string[] parts = value.Trim('"', ' ').Split(',');
			if (parts.Length != 2 || !int.TryParse(parts[0].Trim(), out int number) || !int.TryParse(parts[1].Trim(), out int state) || !signals.ContainsKey(number))
				return Error(InvalidArgument, "Invalid signal", string.Empty);
			if (state != 0)
				signals[number] = state > 0 ? 1 : 0;
			else if (number >= InputStart && number < SoftSignalStart)
				signals[number] = 0;
			return null;
		}

		/// <summary>The reply to "Show Dio n": "n: state".</summary>
		public ControllerReply ShowSignal(string argument)
		{
			lock (lockObject)
			{
				if (!int.TryParse(argument.Trim(), out int number) || !signals.ContainsKey(number))
					return Error(InvalidArgument, "Invalid signal", string.Empty);
				return ControllerReply.Success(number + ": " + signals[number]);
			}
		}

		#endregion

		#region Error log

		/// <summary>Every error reply is entered in the error log.</summary>
		private ControllerReply Error(int code, string text, string thread)
		{
			errorLog.Add(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss}|{1}|{2}|{3}", DateTime.Now, string.IsNullOrEmpty(thread) ? "0" : thread, code, text));
			return ControllerReply.Error(code, text);
		}

		public ControllerReply Reject(int code, string text)
		{
			lock (lockObject)
				return Error(code, text, string.Empty);
		}

		/// <summary>"ErrorLog -a,0" lists the log, "ErrorLog -c" clears it.</summary>
		public ControllerReply ErrorLog(string argument)
		{
			lock (lockObject)
			{
				if (argument.Trim().StartsWith("-c", StringComparison.OrdinalIgnoreCase))
				{
					errorLog.Clear();
					return ControllerReply.Success();
				}
				return ControllerReply.Success(string.Join("\r\n", errorLog));
			}
		}

		#endregion
	}
}
