/*
 * Declares the contract for talking to a controller at Address. It covers connecting, transferring
 * and running projects, pausing and resuming threads, breakpoints and answering errors. State is
 * reported through properties and PropertyChanged, and failures through ErrorDetected.
 */
using System;
using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;
namespace Ralvenia.Wpf.Common.Resources.Services.Controller
{
    public interface IControllerCommunicationService : INotifyPropertyChanged
    {
        event Action<Exception> ErrorDetected;
        string Address { get; set; }
        bool IsConnected { get; }
        bool IsRunning { get; }
        bool IsProjectExecuting { get; }
        int ErrorNumber { get; }
        int ErrorMask { get; }
        BreakpointInfo[] Breakpoints { get; }
        ThreadExecutionState ExecutionState { get; }
        void Connect();
        void Disconnect();
        /// <summary>
        /// The two overloads differ only in the callback's parameter type, which decides whether a
        /// Cartesian transform or a joint position is delivered.
        /// </summary>
        void GetRobotLocation(Action<GplTransform> callback);
        void GetRobotLocation(Action<GplJointPosition> callback);
        void TransferProject(string directory, string projectName, Action callback);
        void RespondToError(int response);
        void PauseThread(string threadName);
        void ResumeThread(string threadName);
        void StopAllThreads();
        void RunProject(string projectName);
        void SetBreakpoint(string projectName, string fileName, int lineNumber);
        /// <summary>
        /// Clearing takes a start and end line, unlike SetBreakpoint's single line.
        /// </summary>
        void ClearBreakpoint(string projectName, string fileName, int lineNumberStart, int lineNumberEnd);
    }
}
