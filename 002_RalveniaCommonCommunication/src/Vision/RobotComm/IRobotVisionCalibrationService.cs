using Ralvenia.Common.Communication.Controllers;
using System;
using System.ComponentModel;

namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    /// <summary>
    /// Represents a service that provides robot positioning for the purpose
    /// of calibration vision.
    /// </summary>
    public interface IRobotVisionCalibrationService
        : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// An event that is raised if an error is detected on the server that isn't
        /// able to be otherwise returned to the client.
        /// </summary>
        event Action<Exception> ErrorDetected;

        /// <summary>
        /// An event that is raised whenever the calibration robot outputs a gpl event.
        /// This is things like Status Changed, Error Occurred, etc.
        /// </summary>
        event Action<string> OutputGplEvent;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the helper for the underlying communication.
        /// </summary>
        ControllerHelper Helper { get; } 

        /// <summary>
        /// Gets if this client is connected to the server.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets if the server is currently running or not.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// The speed of the robot's movements. A percentage between 0 and 100.
        /// </summary>
        int SystemSpeed { get; }

        #endregion
        #region Methods

        /// <summary>
        /// Connects to the server at the specified address.
        /// </summary>
        /// <param name="ipAddress">The ip address of the server.</param>
        /// <param name="connectionAction">An optional action to run once connected.</param>
        void Connect(string ipAddress, Action connectionAction = null);

        /// <summary>
        /// Closes the current connection to the server.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Moves to take a new calibration picture on the specified camera.
        /// </summary>
        /// <param name="camera">The camera number.</param>
        void MovePicturePosition(int camera);

        /// <summary>
        /// Records the calibration type for the calibration picture on the 
        /// specified camera.
        /// </summary>
        /// <param name="camera">The camera number.</param>
        /// <param name="robot">The robot number for kinematics.</param>
        /// <param name="calType">The type of calibration.</param>
        /// <param name="link">The link for the kinematics.</param>
        void RecordCalibrationType(
            int camera, int robot, PvCalibrationTypes calType, int link);

        /// <summary>
        /// Records the camera's calibration position for the new calibration
        /// picture on the specified camera.
        /// </summary>
        /// <param name="camera">The camera number.</param>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">An action to receive the location, and the local frame.</param>
        void RecordPicturePosition(
            int camera, int robot, Action<GplLocation, Core.Util.GplTransform> notificationFunction);

        /// <summary>
        /// Retrieves the camera's calibration position for the new calibration
        /// picture on the specified camera.
        /// </summary>
        /// <param name="camera">The camera number.</param>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">
        /// An action to receive the position and local frame information.
        /// </param>
        void GetPicturePosition(
            int camera, 
            int robot, 
            Action<GplLocation, Core.Util.GplTransform> notificationFunction);

        /// <summary>
        /// Sets the camera's calibration position for the specified camera.
        /// </summary>
        /// <param name="camera">The camera number.</param>
        /// <param name="robot">The robot number.</param>
        /// <param name="location">The new position. The local is ignored.</param>
        void SetPicturePosition(
            int camera, int robot, GplLocation location);

        /// <summary>
        /// Frees joints on the calibration robot.
        /// </summary>
        /// <param name="jointMask">
        /// A set of bitflags representing the joints to free.
        /// </param>
        void FreeJoints(int jointMask);

        /// <summary>
        /// Locks the joints on the calibration robot.
        /// </summary>
        void LockJoints();

        /// <summary>
        /// Enables or disables power on the robot.
        /// </summary>
        /// <param name="enable">
        /// True to enable. False to disable.
        /// </param>
        void SetPower(bool enable);

        /// <summary>
        /// Control the state of a signal.
        /// </summary>
        /// <param name="signalNumber">The signal number.</param>
        /// <param name="on">True to turn on. False to turn off.</param>
        void Signal(int signalNumber, bool on);

        /// <summary>
        /// Reads the state of a signal.
        /// </summary>
        /// <param name="signalNumber">The signal number.</param>
        /// <param name="notificationFunction">
        /// A function to accept the result.
        /// </param>
        void ReadSignal(int signalNumber, Action<bool> notificationFunction);

        /// <summary>
        /// Gets the robot's location.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">
        /// A function to accept the pose and reference frame.
        /// </param>
        void GetRobotLocation(int robot, Action<GplLocation, Core.Util.GplTransform> notificationFunction);

        /// <summary>
        /// Retrieves the robot's current joint position.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">
        /// A function to accept a joint position.
        /// </param>
        void GetRobotJointLocation(int robot, Action<GplJointPosition> notificationFunction);

        /// <summary>
        /// Retrieves the robot's current tool transform.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">
        /// A function to accept the tool transform.
        /// </param>
        void GetRobotTool(int robot, Action<GplLocation> notificationFunction);

        /// <summary>
        /// Moves the robot to the specified location.
        /// </summary>
        /// <param name="robotLoc">The robot's location.</param>
        void MoveLocation(GplLocation robotLoc);

        /// <summary>
        /// Moves the robot to the specified approach location.
        /// </summary>
        /// <param name="robotLoc">The robot's location.</param>
        void ApproachLocation(GplLocation robotLoc);

        /// <summary>
        /// Retracts the robot vertically by 10mm from either it's current
        /// position, or the last approach point.
        /// </summary>
        /// <param name="robot">The robot to retract.</param>
        void Retract(int robot);

        /// <summary>
        /// Moves the specified axis.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="axisNumber">The axis number.</param>
        /// <param name="position">The new position.</param>
        void MoveAxis(int robot, int axisNumber, double position);

        /// <summary>
        /// Sets a stereocalibration setting.
        /// </summary>
        /// <typeparam name="T">
        /// The datatype of the setting: int, float, bool, or string.
        /// </typeparam>
        /// <param name="settingName">The setting name.</param>
        /// <param name="settingValue">The setting value.</param>
        void SetStereoCalibrationSetting<T>(string settingName, T settingValue);

        /// <summary>
        /// Performs the stereocalibration on a robot.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="notification">
        /// A notification function that receives the error after
        /// the calibration.
        /// </param>
        void PerformStereoCalibration(int robot, Action<float> notification);

        /// <summary>
        /// Sets a classifier setting.
        /// </summary>
        /// <typeparam name="T">
        /// The datatype of the setting: int, float, bool, or string.
        /// </typeparam>
        /// <param name="settingName">The setting name.</param>
        /// <param name="settingValue">The setting value.</param>
        void SetClassifierSetting<T>(string settingName, T settingValue);

        /// <summary>
        /// Adds a sample to the classifier calibration
        /// </summary>
        void AddClassifierSample();

        /// <summary>
        /// Triggers the classifier calibration solution.
        /// </summary>
        /// <param name="notificationFunction">A function called when solving completes.</param>
        void SolveClassifier(Action notificationFunction);

        /// <summary>
        /// Sets the system speed.
        /// </summary>
        /// <param name="value">A percentage speed between 1 and 100.</param>
        void SetSystemSpeed(int value);

        /// <summary>
        /// Sets a locate target setting.
        /// </summary>
        /// <typeparam name="T">
        /// The datatype of the setting: int, float, bool, or string.
        /// </typeparam>
        /// <param name="settingName">The setting name.</param>
        /// <param name="settingValue">The setting value.</param>
        void SetLocateTargetSetting<T>(string settingName, T settingValue);

        /// <summary>
        /// Locates the target based on the current scene.
        /// </summary>
        /// <param name="robot">The robot number.</param>
        /// <param name="notificationFunction">A function to accept the calculated location.</param>
        void LocateTarget(int robot, Action<GplLocation> notificationFunction);

        #endregion
    }
}
