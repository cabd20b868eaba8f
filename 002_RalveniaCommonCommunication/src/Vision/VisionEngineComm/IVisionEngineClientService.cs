using System;
using System.ComponentModel;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{    
    /// <summary>
    /// Represents a vision system widely supporting various model objects
    /// and a local client capable of providing information about the
    /// system.
    /// </summary>
    public interface IVisionEngineClientService
        : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// An event that is raised if an error is detected on the server that isn't
        /// able to be otherwise returned to the client.
        /// </summary>
        event Action<Exception> ErrorDetected;

        /// <summary>
        /// Event that is raised when a new image is available.
        /// </summary>
        event EventHandler<ImageUpdatedArguments> ImageUpdated;

        /// <summary>
        /// Event that is raised when new results are available.
        /// </summary>
        event EventHandler<ResultsDetectedArguments> ResultsDetected;

        /// <summary>
        /// Event that is raised when a new tool instance is created.
        /// </summary>
        event EventHandler<ToolInstanceCreatedArguments> ToolInstanceCreated;

        /// <summary>
        /// Event that is raised when a tool instance property is updated from
        /// another client. This client will be updated automatically when
        /// this event is raised.
        /// </summary>
        event EventHandler<PropertyUpdatedArguments> ToolInstancePropertyUpdated;

        #endregion
        #region Properties

        /// <summary>
        /// Gets if this client is connected to the server.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the address that this server is connected to.
        /// </summary>
        string ConnectedAddress { get; }

        /// <summary>
        /// Gets if the server is streaming video.
        /// </summary>
        bool IsLive { get; }

        /// <summary>
        /// Gets the version of the vision engine.
        /// </summary>
        string EngineVersion { get; }

        /// <summary>
        /// Gets if the server is currently running or not.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Gets the name of the active project.
        /// </summary>
        string ActiveProjectName { get; }

        /// <summary>
        /// Gets if the current project has been modified
        /// since the last save.
        /// </summary>
        bool IsActiveProjectModified { get; }

        /// <summary>
        /// Gets the list of available projects.
        /// </summary>
        string[] AvailableProjects { get; }

        /// <summary>
        /// Gets the collection of licensed features.
        /// </summary>
        LicenseInformation Licenses { get; }

        /// <summary>
        /// Gets the array of cameras in this project.
        /// </summary>
        RemoteCamera[] Cameras { get; }

        /// <summary>
        /// Gets information about supported tool types.
        /// </summary>
        VisionToolType[] VisionToolTypes { get; }

        /// <summary>
        /// Gets the vision tools in this project.
        /// </summary>
        VisionToolInstance[] VisionToolInstances { get; }

        /// <summary>
        /// Gets the vision processes in this project.
        /// </summary>
        VisionProcess[] VisionProcesses { get; }        

        /// <summary>
        /// Gets all of the saved classifier models.
        /// </summary>
        ClassifierModelInformation[] ClassifierModels { get; }

        /// <summary>
        /// Gets all of the saved object finder templates.
        /// </summary>
        ObjectFinderTemplateInformation[] ObjectFinderTemplates { get; }

        /// <summary>
        /// Gets the calibration methods the server offers.
        /// </summary>
        CalibrationMethodFlags AvailableCalibrationMethods { get; }

        #endregion
        #region Methods

        /// <summary>
        /// Connects to the server at the specified address.
        /// </summary>
        /// <param name="ipAddress">The ip address of the server.</param>        
        void Connect(string ipAddress);

        /// <summary>
        /// Closes the current connection to the server.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Tells the server to acquire an image.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        void AcquireImage(int cameraNumber);

        /// <summary>
        /// Tells the server to acquire a continuous video stream.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        void LiveVideo(int cameraNumber);

        /// <summary>
        /// Tells the server to continuously run a process.
        /// </summary>
        /// <param name="processName">The name of the process.</param>
        void ContinuousProcess(string processName);

        /// <summary>
        /// Tells the server to cease streaming LiveVideo.
        /// </summary>
        void StopLiveVideo();

        /// <summary>
        /// Saves the current project.
        /// </summary>
        void SaveProject();

        /// <summary>
        /// Copies the project under a new name.
        /// </summary>
        /// <param name="projectName">The new project name.</param>
        void SaveProjectAs(string projectName);

        /// <summary>
        /// Deletes a project.
        /// </summary>
        /// <param name="projectName">The project to delete.</param>
        void DeleteProject(string projectName);

        /// <summary>
        /// Tells the server to load a project.
        /// </summary>
        /// <param name="projectName">The project to load.</param>
        void LoadProject(string projectName);

        /// <summary>
        /// Clears the project.
        /// </summary>
        void ClearProject();

        /// <summary>
        /// Scans for project files.
        /// </summary>
        void ScanProjects();

        /// <summary>
        /// Creates a new vision tool.
        /// </summary>        
        /// <param name="typeName">The type of vision tool.</param>
        /// <param name="cameraNumber">The camera number to reference.</param>
        /// <param name="toolName">The new name for the vision tool.</param>
        void CreateVisionTool(string typeName, int cameraNumber, string toolName);

        /// <summary>
        /// Deletes a vision tool.
        /// </summary>
        /// <param name="toolName">The name of the vision tool.</param>
        void DeleteVisionTool(string toolName);

        /// <summary>
        /// Copies a vision tool under the new name.
        /// </summary>
        /// <param name="toolName">The name of the vision tool to copy.</param>
        /// <param name="copyName">The name of the copy.</param>
        void CopyVisionTool(string toolName, string copyName);

        /// <summary>
        /// Tells the server to run a given vision tool.
        /// </summary>
        /// <param name="toolName">The name of the tool to run.</param>
        void RunVisionTool(string toolName);

        /// <summary>
        /// Creates a new vision process.
        /// </summary>
        /// <param name="processName">The new name for the process.</param>
        void CreateVisionProcess(string processName);

        /// <summary>
        /// Copies the vision process.
        /// </summary>
        /// <param name="processName">The process to copy.</param>
        /// <param name="copyName">The name of the new process.</param>
        void CopyVisionProcess(string processName, string copyName);

        /// <summary>
        /// Deletes the vision process.
        /// </summary>
        /// <param name="processName">The process to delete.</param>
        void DeleteVisionProcess(string processName);

        /// <summary>
        /// Tells the server to run a process.
        /// </summary>
        /// <param name="processName">The process to run.</param>
        void RunVisionProcess(string processName);

        /// <summary>
        /// Gets the latest results from a vision process.
        /// </summary>
        /// <param name="processName">The vision process.</param>
        /// <param name="notifier">The function to accept the results.</param>
        void GetProcessResults(string processName, Action<PvResults[]> notifier);

        /// <summary>
        /// Updates what tools are a part of a vision process.
        /// </summary>
        /// <param name="processName">The vision process to update.</param>
        /// <param name="toolNames">The vision tool names.</param>
        void UpdateProcess(string processName, string[] toolNames);

        /// <summary>
        /// Updates the specified property of a vision tool.
        /// </summary>
        /// <param name="visionTool">The vision tool instance.</param>
        /// <param name="property">The property to update.</param>
        void UpdateProperty(VisionToolInstance visionTool, VisionToolInstanceProperty property);        

        /// <summary>
        /// Scans the network for supported cameras.
        /// </summary>
        /// <param name="notification">
        /// A function to accept the list of available cameras.
        /// </param>
        void ScanForCameras(Action<ScanCamera[]> notification);

        /// <summary>
        /// Updates the local list of cameras.
        /// </summary>
        /// <param name="cameras">
        /// The cameras available on the network.
        /// </param>
        void UpdateCameras(ScanCamera[] cameras);

        /// <summary>
        /// Runs autothreshold on the camera.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="x">The offset left right.</param>
        /// <param name="y">The offset up down.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="height">The height of the image to acquire.</param>
        /// <param name="width">The width of the image to acquire.</param>
        /// <param name="notifier">The notification function to recieve the threshold.</param>
        void RunAutoThreshold(
            RemoteCamera camera,
            double x, double y, double angle,
            double height, double width,
            Action<int> notifier);

        /// <summary>
        /// Thresholds the current image on the specified camera.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="threshold">The threshold.</param>
        /// <param name="invert">True to invert. False, if not.</param>
        /// <param name="toolName">Tool name</param>
        void ThresholdImage(RemoteCamera camera, int threshold, bool invert, string toolName);

        /// <summary>
        /// Uses the current image threshold tool on the specified camera to compute
        /// an edge based threshold.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="threshold">The threshold attribute to create.</param>
        /// <param name="toolName">The threshold tool.</param>
        void EdgeThresholdImage(RemoteCamera camera, int threshold, string toolName);

        /// <summary>
        /// Train the pixel region color model using the current image.
        /// </summary>
        /// <param name="pixelWindowColor">Pixel Window Color Tool</param>
        void TrainPixelWindowColor(VisionToolInstance pixelWindowColor);

        /// <summary>
        /// Clears the pixel calibration of the camera, so its image is no longer scaled to
        /// millimetres.
        /// </summary>
        /// <param name="camera">The camera.</param>
        void ClearPixelCalibration(RemoteCamera camera);

        /// <summary>
        /// Computes the camera's calibration to the robot from matched points, each point's
        /// coordinates given per axis.
        /// </summary>
        /// <param name="camera">The camera.</param>
        /// <param name="visionX">The X of each point as seen by the camera.</param>
        /// <param name="visionY">The Y of each point as seen by the camera.</param>
        /// <param name="visionZ">The Z of each point as seen by the camera.</param>
        /// <param name="robotX">The X of each point as reached by the robot.</param>
        /// <param name="robotY">The Y of each point as reached by the robot.</param>
        /// <param name="robotZ">The Z of each point as reached by the robot.</param>
        /// <param name="notifier">The function to accept the calibration.</param>
        void VisionToRobotCalibration(
            RemoteCamera camera,
            double[] visionX, double[] visionY, double[] visionZ,
            double[] robotX, double[] robotY, double[] robotZ,
            Action<RobotCalibrationUpdatedArguments> notifier);

        /// <summary>
        /// Install the license with the vision system.
        /// </summary>
        /// <param name="licenseText">The license's text.</param>
        void InstallLicense(string licenseText);

        /// <summary>
        /// Ensures the machine vision license is associated
        /// to the network.
        /// </summary>
        /// <param name="networkName">The name of the network.</param>
        void AssociateNetworkToLicense(string networkName);

        /// <summary>
        /// Moves the tool to use a new camera number.
        /// </summary>
        /// <param name="instance">Vision tool instance</param>
        /// <param name="cameraNumber">new number</param>
        void ChangeCameraNumber(VisionToolInstance instance, int cameraNumber);

        /// <summary>
        /// Deletes a saved classifier model.
        /// </summary>
        /// <param name="modelName">The name of the model to delete.</param>
        void DeleteClassifierModel(string modelName);

        /// <summary>
        /// Copies a saved classifier model.
        /// </summary>
        /// <param name="modelName">The name of the model to copy.</param>
        /// <param name="modelCopyName">The name of the new classifier model.</param>
        void CopyClassifierModel(string modelName, string modelCopyName);

        /// <summary>
        /// Cancels the current operation of a classifier model.
        /// </summary>
        void CancelClassifierTraining();

        /// <summary>
        /// Reads the default settings for the classifier model.
        /// </summary>
        /// <param name="settings">
        /// A settings object containing the default settings.
        /// </param>
        void ReadDefaultClassifierModelSettings(
            ClassifierModelInformation settings);

        /// <summary>
        /// Refreshes the list of classifier models.
        /// </summary>
        void RefreshClassifierModelListing();

        /// <summary>
        /// Trains an object finder template.
        /// </summary>
        /// <param name="templateName">The name of the template to train.</param>
        /// <param name="trainingCompleted">
        /// An optional callback function to be called after
        /// template training is completed.
        /// </param>
        void TrainObjectFinderTemplate(
            string templateName, Action<int> trainingCompleted = null);

        /// <summary>
        /// Loads an empty object finder template with the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template.
        /// </param>
        void LoadObjectFinderTemplate(string templateName);

        /// <summary>
        /// Shows the picture of the object finder template with the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template.
        /// </param>
        void ShowObjectFinderTemplatePicture(string templateName);

        /// <summary>
        /// Takes a picture for the object finder template with the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template.
        /// </param>
        void TakeObjectFinderTemplatePicture(string templateName);

        /// <summary>
        /// Deletes the object finder template with the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template.
        /// </param>
        void DeleteObjectFinderTemplate(string templateName);

        /// <summary>
        /// Saves the object finder template with the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template.
        /// </param>
        void SaveObjectFinderTemplate(string templateName);

        /// <summary>
        /// Copies the object finder template under the specified name.
        /// </summary>
        /// <param name="templateName">
        /// The name of the object finder template to copy.
        /// </param>
        /// <param name="templateCopyName">
        /// The new name of the object finder template.
        /// </param>
        void CopyObjectFinderTemplate(
            string templateName, string templateCopyName);

        /// <summary>
        /// Cancels the training operation for the object finder template.
        /// </summary>
        void CancelObjectFinderTemplateTraining();

        /// <summary>
        /// Reads the default settings for the object finder template.
        /// </summary>
        /// <param name="settings">An object to receive the settings.</param>
        void ReadDefaultObjectFinderTemplateSettings(
            ObjectFinderTemplateInformation settings);

        /// <summary>
        /// Sets the object finder template settings.
        /// </summary>
        /// <param name="settings">An object containing the settings.</param>
        void SetObjectFinderTemplateSettings(
            ObjectFinderTemplateInformation settings);

        /// <summary>
        /// Requests the list of object finder templates again.
        /// </summary>
        void RefreshObjectFinderTemplates();

        /// <summary>
        /// Changes the exposure and gain settings on the specified camera.
        /// </summary>
        /// <param name="cameraNumber">The camera, indexed from zero.</param>
        /// <param name="gainThreshold">The desired gain threshold.</param>
        /// <param name="contrastThreshold">The desired contrast threshold.</param>
        /// <param name="acquisitionTool">The acquisition vision tool with existing ROI.</param>
        /// <param name="notifier">
        /// The callback to receive new threshold, exposure, and gain values after
        /// the operation.
        /// </param>
        void AutoSettings(
            int cameraNumber,
            int gainThreshold,
            int contrastThreshold,
            string acquisitionTool,
            Action<int, double, double, double, double> notifier);

        /// <summary>
        /// Cancels an ongoing call to AutoSettings.
        /// </summary>
        void CancelAutoSettings();

        #endregion
    }
}
