using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    /// <summary>
    /// Drives the robot for the vision calibrations through the command server project
    /// (Pv_cmd_server) that <see cref="PVProjectInitializer"/> loads and starts on the controller.
    /// A command is a <see cref="PvCalibrationCommand"/> written to the server's global variables
    /// of the same names (arguments first, the command name last); the server answers in the
    /// variables of <see cref="PvCalibrationResponse"/> and sets ReplyStt to a nonzero value once
    /// the reply is complete. A negative CmdReply is a <see cref="ControllerError"/> code.
    /// Positions, tool, speed, power and signal reads use the controller parameters directly.
    /// Every request runs in order on a background queue; <see cref="IsRunning"/> is true while any
    /// request is queued or running, and failures are reported through ErrorDetected.
    /// </summary>
    public class RobotVisionCalibrationService : PropertyNotifierBase, IRobotVisionCalibrationService
    {
        #region Members

        private const string ServerProjectName = "Pv_cmd_server";
        private const int ReplyPollInterval = 50;

        private readonly ILanguageService languageService;
        private readonly PVProjectInitializer projectInitializer;
        private readonly object queueLock = new object();

        private Task queue = Task.CompletedTask;
        private int pendingRequests;
        private EventClientClass eventClient;
        private bool isConnected;
        private bool isRunning;
        private int systemSpeed;

        #endregion

        #region Events

        /// <inheritdoc/>
        public event Action<string> OutputGplEvent;

        #endregion

        #region Constructor

        public RobotVisionCalibrationService(ILanguageService languageService, ILogService logService, ControllerHelper helper, PVProjectInitializer projectInitializer)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.Helper = helper;
            this.projectInitializer = projectInitializer;

            // A lost controller connection also ends the session with the command server.
            this.Helper.ConnectionStateChanged += (connected) => { if (!connected) this.IsConnected = false; };
        }

        #endregion

        #region Properties

        public ControllerHelper Helper { get; private set; }

        public bool IsConnected
        {
            get { return this.isConnected; }
            private set { this.UpdateValue(value, ref this.isConnected); }
        }

        public bool IsRunning
        {
            get { return this.isRunning; }
            private set { this.UpdateValue(value, ref this.isRunning); }
        }

        public int SystemSpeed
        {
            get { return this.systemSpeed; }
            private set { this.UpdateValue(value, ref this.systemSpeed); }
        }

        #endregion

        #region Connection

        /// <summary>
        /// Loads and starts the command server (connecting the controller first when it is not),
        /// opens the controller's event stream, reads the system speed and then runs
        /// <paramref name="connectionAction"/>.
        /// </summary>
        public void Connect(string ipAddress, Action connectionAction = null)
        {
            this.Enqueue(() =>
            {
                if (!this.IsConnected)
                {
                    this.projectInitializer.InitializeService(ipAddress);

                    this.eventClient = new EventClientClass(this.Helper.Address);
                    this.eventClient.GplEvent += this.EventClient_GplEvent;
                    this.eventClient.StartClientThread();

                    this.SystemSpeed = this.Helper.SystemTaskInfo.SystemSpeed;
                    this.IsConnected = true;
                }

                connectionAction?.Invoke();
            });
        }

        /// <summary>Stops and unloads the command server; does nothing when not connected.</summary>
        public void Disconnect()
        {
            if (!this.IsConnected)
                return;

            // Cleared first, so a request waiting for a reply gives up.
            this.IsConnected = false;

            var client = this.eventClient;
            this.eventClient = null;
            if (client != null)
            {
                client.GplEvent -= this.EventClient_GplEvent;
                client.StopClientThread();
            }

            this.projectInitializer.Close();
        }

        #endregion

        #region Picture position and calibration type

        public void MovePicturePosition(int camera)
        {
            this.Enqueue(() => this.Execute("MovePicturePosition", camera));
        }

        public void RecordCalibrationType(int camera, int robot, PvCalibrationTypes calType, int link)
        {
            this.Enqueue(() => this.Execute("RecordCalibrationType", camera, robot, (int)calType, link));
        }

        public void RecordPicturePosition(int camera, int robot, Action<GplLocation, GplTransform> notificationFunction)
        {
            this.Enqueue(() => this.NotifyLocation(this.Execute("RecordPicturePosition", camera, robot), robot, notificationFunction));
        }

        public void GetPicturePosition(int camera, int robot, Action<GplLocation, GplTransform> notificationFunction)
        {
            this.Enqueue(() => this.NotifyLocation(this.Execute("GetPicturePosition", camera, robot), robot, notificationFunction));
        }

        public void SetPicturePosition(int camera, int robot, GplLocation location)
        {
            this.Enqueue(() => this.Execute("SetPicturePosition", camera, robot, GplTransformTypeConverter.ToString(location)));
        }

        #endregion

        #region Robot control

        public void FreeJoints(int jointMask)
        {
            this.Enqueue(() => this.Execute("FreeJoints", jointMask));
        }

        public void LockJoints()
        {
            this.Enqueue(() => this.Execute("LockJoints"));
        }

        public void SetPower(bool enable)
        {
            this.Enqueue(() => this.Helper.OperationInfo.SetPowerState(enable));
        }

        public void Signal(int signalNumber, bool on)
        {
            this.Enqueue(() => this.Execute("Signal", signalNumber, on ? 1 : 0));
        }

        /// <summary>The signal counts as on when the controller shows a positive state.</summary>
        public void ReadSignal(int signalNumber, Action<bool> notificationFunction)
        {
            this.Enqueue(() =>
            {
                int status = 0;
                int value = this.Helper.Handle.DIOShow(signalNumber, ref status);
                if (status < 0)
                    throw new InvalidOperationException(this.ErrorText(status));
                notificationFunction(value > 0);
            });
        }

        /// <summary>
        /// Gives the flange location (the controller's Cartesian position with the current tool
        /// taken off) and the tool.
        /// </summary>
        public void GetRobotLocation(int robot, Action<GplLocation, GplTransform> notificationFunction)
        {
            this.Enqueue(() =>
            {
                GplTransform tool = this.ReadTool(robot);
                if (!this.Helper.DataLoggingInfo.GetCartesianPosition(robot, out GplTransform position))
                    throw new InvalidOperationException(Translate("PVCommon_RobotVisionCalibrationService_ReadFailed"));
                notificationFunction(new GplLocation(position * (-tool)) { Robot = robot }, tool);
            });
        }

        public void GetRobotJointLocation(int robot, Action<GplJointPosition> notificationFunction)
        {
            this.Enqueue(() =>
            {
                if (!this.Helper.DataLoggingInfo.GetJointPosition(robot, out GplJointPosition joints))
                    throw new InvalidOperationException(Translate("PVCommon_RobotVisionCalibrationService_ReadFailed"));
                notificationFunction(joints);
            });
        }

        public void GetRobotTool(int robot, Action<GplLocation> notificationFunction)
        {
            this.Enqueue(() => notificationFunction(new GplLocation(this.ReadTool(robot)) { Robot = robot }));
        }

        /// <summary>The move carries the robot, the pose, the Z clearance and the tool-Z approach flag.</summary>
        public void MoveLocation(GplLocation robotLoc)
        {
            this.Enqueue(() => this.Execute("MoveLocation", robotLoc.Robot, GplTransformTypeConverter.ToString(robotLoc), robotLoc.ZClearance, robotLoc.ToolZApproach ? 1 : 0));
        }

        public void ApproachLocation(GplLocation robotLoc)
        {
            this.Enqueue(() => this.Execute("ApproachLocation", robotLoc.Robot, GplTransformTypeConverter.ToString(robotLoc), robotLoc.ZClearance, robotLoc.ToolZApproach ? 1 : 0));
        }

        public void Retract(int robot)
        {
            this.Enqueue(() => this.Execute("Retract", robot));
        }

        public void MoveAxis(int robot, int axisNumber, double position)
        {
            this.Enqueue(() => this.Execute("MoveAxis", robot, axisNumber, position));
        }

        public void SetSystemSpeed(int value)
        {
            this.Enqueue(() =>
            {
                this.Helper.SystemTaskInfo.SystemSpeed = value;
                this.SystemSpeed = value;
            });
        }

        #endregion

        #region Calibrations

        public void SetStereoCalibrationSetting<T>(string settingName, T settingValue)
        {
            this.Enqueue(() => this.Execute("SetStereoCalibrationSetting", settingName, settingValue));
        }

        /// <summary>
        /// The notification receives the server's result code (CmdReply), also when it is an
        /// error, so the caller can report it.
        /// </summary>
        public void PerformStereoCalibration(int robot, Action<float> notification)
        {
            this.Enqueue(() => notification(this.Send("PerformStereoCalibration", robot).CmdReply));
        }

        public void SetClassifierSetting<T>(string settingName, T settingValue)
        {
            this.Enqueue(() => this.Execute("SetClassifierSetting", settingName, settingValue));
        }

        public void AddClassifierSample()
        {
            this.Enqueue(() => this.Execute("AddClassifierSample"));
        }

        public void SolveClassifier(Action notificationFunction)
        {
            this.Enqueue(() =>
            {
                this.Execute("SolveClassifier");
                notificationFunction?.Invoke();
            });
        }

        public void SetLocateTargetSetting<T>(string settingName, T settingValue)
        {
            this.Enqueue(() => this.Execute("SetLocateTargetSetting", settingName, settingValue));
        }

        public void LocateTarget(int robot, Action<GplLocation> notificationFunction)
        {
            this.Enqueue(() =>
            {
                var response = this.Execute("LocateTarget", robot);
                notificationFunction(new GplLocation(GplTransformTypeConverter.FromString(response.ReplyData1)) { Robot = robot });
            });
        }

        #endregion

        #region Command server exchange

        /// <summary>Sends a command and throws when the server answers with an error code.</summary>
        private PvCalibrationResponse Execute(string command, params object[] arguments)
        {
            var response = this.Send(command, arguments);
            if (response.CmdReply < 0)
                throw new InvalidOperationException(this.ErrorText((int)response.CmdReply));
            return response;
        }

        /// <summary>
        /// Writes up to four arguments and the command, then waits until the server sets ReplyStt
        /// and reads the reply. Throws when the connection ends before the reply.
        /// </summary>
        private PvCalibrationResponse Send(string command, params object[] arguments)
        {
            if (!this.IsConnected || !this.Helper.IsActive)
                throw new InvalidOperationException(Translate("PVCommon_RobotVisionCalibrationService_NotConnected"));

            string[] args = arguments.Select(FormatArgument).Concat(Enumerable.Repeat(string.Empty, 4)).Take(4).ToArray();
            var request = new PvCalibrationCommand { CmdOut = command, ArgOut1 = args[0], ArgOut2 = args[1], ArgOut3 = args[2], ArgOut4 = args[3] };

            this.Helper.SetVariable(nameof(PvCalibrationResponse.ReplyStt), 0, ServerProjectName);
            this.Helper.SetVariable(nameof(PvCalibrationCommand.ArgOut1), request.ArgOut1, ServerProjectName);
            this.Helper.SetVariable(nameof(PvCalibrationCommand.ArgOut2), request.ArgOut2, ServerProjectName);
            this.Helper.SetVariable(nameof(PvCalibrationCommand.ArgOut3), request.ArgOut3, ServerProjectName);
            this.Helper.SetVariable(nameof(PvCalibrationCommand.ArgOut4), request.ArgOut4, ServerProjectName);
            this.Helper.SetVariable(nameof(PvCalibrationCommand.CmdOut), request.CmdOut, ServerProjectName);

            var response = new PvCalibrationResponse();
            this.Wait(() => !this.IsConnected || !this.Helper.IsActive
                || (response.ReplyStt = this.Helper.GetVariable<int>(nameof(PvCalibrationResponse.ReplyStt), ServerProjectName)) != 0, int.MaxValue);
            if (response.ReplyStt == 0)
                throw new InvalidOperationException(Translate("PVCommon_RobotVisionCalibrationService_NotConnected"));

            response.CmdReply = this.Helper.GetVariable<float>(nameof(PvCalibrationResponse.CmdReply), ServerProjectName);
            response.ReplyData1 = this.Helper.GetVariable<string>(nameof(PvCalibrationResponse.ReplyData1), ServerProjectName);
            response.ReplyData2 = this.Helper.GetVariable<string>(nameof(PvCalibrationResponse.ReplyData2), ServerProjectName);
            return response;
        }

        /// <summary>Numbers in the invariant culture; a flag as 1 or 0.</summary>
        private static string FormatArgument(object value)
        {
            return value is bool flag ? (flag ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>ReplyData1 holds the location and ReplyData2 the tool, each as six values.</summary>
        private void NotifyLocation(PvCalibrationResponse response, int robot, Action<GplLocation, GplTransform> notificationFunction)
        {
            var location = new GplLocation(GplTransformTypeConverter.FromString(response.ReplyData1)) { Robot = robot };
            var tool = string.IsNullOrWhiteSpace(response.ReplyData2) ? GplTransform.Identity : GplTransformTypeConverter.FromString(response.ReplyData2);
            notificationFunction(location, tool);
        }

        private GplTransform ReadTool(int robot)
        {
            if (!this.Helper.DataLoggingInfo.GetToolTransformation(robot, out GplTransform tool))
                throw new InvalidOperationException(Translate("PVCommon_RobotVisionCalibrationService_ReadFailed"));
            return tool;
        }

        /// <summary>The translated controller error, or the code itself when it has no text.</summary>
        private string ErrorText(int code)
        {
            return this.languageService.TryGetLanguageText((ControllerError)code, out string text)
                ? text
                : string.Format(CultureInfo.InvariantCulture, Translate("PVCommon_RobotVisionCalibrationService_CommandFailed"), code);
        }

        #endregion

        #region Request queue

        /// <summary>Queues the work behind every earlier request; IsRunning is set before this returns.</summary>
        private void Enqueue(Action work)
        {
            lock (this.queueLock)
            {
                this.pendingRequests++;
                this.IsRunning = true;
                this.queue = this.queue.ContinueWith(_ => this.Run(work), TaskScheduler.Default);
            }
        }

        private void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                this.OnErrorDetected(ex);
            }
            finally
            {
                lock (this.queueLock)
                {
                    this.pendingRequests--;
                    this.IsRunning = this.pendingRequests > 0;
                }
            }
        }

        /// <summary>Passes each line of program output, and the text of other events, to OutputGplEvent.</summary>
        private void EventClient_GplEvent(ArrayList events)
        {
            foreach (GPLEventObj e in events)
            {
                if (!e.EventValid)
                    continue;

                string text = e.EventCode == GPLEventObj.GPLEvents.EventOutput ? e.EventData : e.StatusString;
                foreach (string line in (text ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    this.OutputGplEvent?.Invoke(line);
            }
        }

        #endregion
    }
}
