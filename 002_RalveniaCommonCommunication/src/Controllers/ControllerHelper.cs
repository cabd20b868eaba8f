using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Protocols.GplComm;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Wraps the one controller connection that every manager shares: the command port
    /// (<see cref="Handle"/>), an FTP client to the controller's file system while connected, and
    /// one information object per parameter topic.
    /// </summary>
    public class ControllerHelper
    {
        #region Members

        /// <summary>Poll period while waiting for a started project to finish.</summary>
        private const int RunPollInterval = 250;

        private FtpClient ftpClient;

        #endregion

        #region Events

        /// <summary>Raised with the new state after a connect, a disconnect or a lost connection.</summary>
        public event Action<bool> ConnectionStateChanged;

        #endregion

        #region Properties

        public Communications Handle { get; private set; }
        public bool IsActive => this.Handle.IsActive;
        public string Address => this.Handle.IPAddress;
        public FileSystemHelper FileSystem { get; private set; }

        public SystemInformation SystemInfo { get; private set; }
        public RobotAxisInformation RobotAxisInfo { get; private set; }
        public NetworkingInformation NetworkInfo { get; private set; }
        public OperationInformation OperationInfo { get; private set; }
        public DigitalIOInformation DigitalIOInfo { get; private set; }
        public DynamicInformation DynamicInfo { get; private set; }
        public HomeJogInformation HomeAndJogInfo { get; private set; }
        public SystemTaskInformation SystemTaskInfo { get; private set; }
        public AmplifierInformation AmplifierInfo { get; private set; }
        public DataLoggingInformation DataLoggingInfo { get; private set; }
        public DataLoggerInformation DataLoggerInfo { get; private set; }
        public DebugTraceInformation DebugTraceInfo { get; private set; }
        public ForceInformation ForceInfo { get; private set; }
        public MiscellaneousInformation MiscellaneousInfo { get; private set; }
        public CustomInformation CustomInfo { get; private set; }

        #endregion

        #region Constructor

        public ControllerHelper(Communications handle)
        {
            this.Handle = handle;
            this.FileSystem = new FileSystemHelper(() => this.ftpClient);
            this.SystemInfo = new SystemInformation(handle);
            this.RobotAxisInfo = new RobotAxisInformation(handle);
            this.NetworkInfo = new NetworkingInformation(handle);
            this.OperationInfo = new OperationInformation(handle);
            this.DigitalIOInfo = new DigitalIOInformation(handle);
            this.DynamicInfo = new DynamicInformation(handle);
            this.HomeAndJogInfo = new HomeJogInformation(handle);
            this.SystemTaskInfo = new SystemTaskInformation(handle);
            this.AmplifierInfo = new AmplifierInformation(handle);
            this.DataLoggingInfo = new DataLoggingInformation(handle);
            this.DataLoggerInfo = new DataLoggerInformation(handle);
            this.DebugTraceInfo = new DebugTraceInformation(handle);
            this.ForceInfo = new ForceInformation(handle);
            this.MiscellaneousInfo = new MiscellaneousInformation(handle);
            this.CustomInfo = new CustomInformation(handle);

            // A failed keep-alive or command drops the connection; listeners learn it here.
            this.Handle.GplCommError += () => this.OnConnectionStateChanged(this.Handle.IsActive);
        }

        #endregion

        #region Connection

        /// <summary>Connects the command port and, on success, the FTP client to the same address.</summary>
        public bool Connect(string address, int port)
        {
            bool connected = this.Handle.Connect(address, port);
            if (connected)
            {
                this.ftpClient = new FtpClient(address, FtpConstants.DefaultUserName, FtpConstants.DefaultPassword);
            }
            this.OnConnectionStateChanged(connected);
            return connected;
        }

        public void Disconnect()
        {
            var client = this.ftpClient;
            this.ftpClient = null;
            client?.Disconnect();
            this.Handle.DisConnect();
            this.OnConnectionStateChanged(false);
        }

        #endregion

        #region Parameters

        /// <summary>Saves, backs up or restores the parameter database as the operation says.</summary>
        public void SaveParameterDatabase(ParameterSaveOperation operation)
        {
            this.Handle.SetDataID(ParameterDatabase.System_ParameterDatabaseSave, ((int)operation).ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region Projects and Threads

        public void ThreadStop(string threadName)
        {
            this.Handle.ThreadStop(threadName);
        }

        /// <summary>Returns the controller's status code; negative on failure.</summary>
        public int UnloadProject(string projectName)
        {
            return this.Handle.UnloadProject(projectName).objStatusCode;
        }

        /// <summary>Returns the controller's status code; negative on failure.</summary>
        public int CompileProject(string projectName)
        {
            return this.Handle.CompileProject(projectName).objStatusCode;
        }

        /// <summary>
        /// Starts the project. When <paramref name="waitExecution"/> is set, this returns only after
        /// no thread of the project runs any more. Returns the controller's status code.
        /// </summary>
        public int RunProject(string projectName, bool waitExecution)
        {
            CmdStatus status = this.Handle.RunProject(projectName, false);
            if (status.objStatusCode < 0 || !waitExecution)
                return status.objStatusCode;

            while (this.Handle.ThreadShowAll().Any(t => t.objThreadState == GplThreadState.Running
                && string.Compare(t.objProjectName, projectName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                Thread.Sleep(RunPollInterval);
            }
            return status.objStatusCode;
        }

        #endregion

        #region Variables

        /// <summary>Writes a global variable of a loaded project.</summary>
        public void SetVariable<T>(string variableName, T value, string projectName)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string)
                text = "\"" + text + "\"";
            this.Handle.SetGlobal(variableName, text, projectName);
        }

        /// <summary>Reads a global variable of a loaded project; default(T) when it cannot be read.</summary>
        public T GetVariable<T>(string variableName, string projectName)
        {
            VariableObj variable = this.Handle.GetGlobal(variableName, projectName);
            if (variable.objStatusCode < 0 || variable.objVariableValue == null || variable.objVariableValue.Length == 0)
                return default(T);

            string text = variable.objVariableValue[0].Trim().Trim('"');
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>The value lines of a variable as seen from a stack frame of a thread.</summary>
        public string[] ResolveVariable(string threadName, string variableName, int frameNumber)
        {
            VariableObj variable = this.Handle.VariableShow(threadName, variableName, frameNumber, string.Empty);
            return variable.objVariableValue ?? new string[0];
        }

        #endregion

        private void OnConnectionStateChanged(bool isConnected)
        {
            this.ConnectionStateChanged?.Invoke(isConnected);
        }
    }
}
