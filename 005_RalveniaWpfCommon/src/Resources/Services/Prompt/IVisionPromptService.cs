using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using Ralvenia.Wpf.Common.Vision.ViewModels.Pendant;
using System.Collections.Generic;
using System.Windows;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Defines the contract for the Vision prompt service.
    /// </summary>
    public interface IVisionPromptService : IPromptService
    {
        #region With Answer

        /// <summary>
        /// Asks whether to save a vision project. The answer comes back as two flags instead of a
        /// return value, so the caller must check cancel before it acts on save.
        /// </summary>
        void AskVisionProjectSave(string projectName, out bool save, out bool cancel);

        /// <summary>
        /// Asks the user to confirm deleting the named vision project.
        /// </summary>
        bool ConfirmVisionProjectDelete(string projectName);

        /// <summary>
        /// Asks the user to confirm overwriting the named vision project.
        /// </summary>
        bool ConfirmVisionProjectOverwrite(string projectName);

        /// <summary>
        /// Asks the user to confirm deleting the named vision tool.
        /// </summary>
        bool ConfirmVisionToolDelete(string visionTool);

        /// <summary>
        /// Asks the user to confirm deleting every vision tool.
        /// </summary>
        bool ConfirmAllVisionToolDelete();

        /// <summary>
        /// Asks the user to confirm deleting the named vision process.
        /// </summary>
        bool ConfirmVisionProcessDelete(string process);

        /// <summary>
        /// Asks the user to confirm deleting the named tool from a process.
        /// </summary>
        bool ConfirmVisionProcessToolDelete(string visionTool);

        bool ConfirmVisionThresholdOnImage();

        bool ConfirmVisionPixelWindowColorTrain();

        /// <summary>
        /// Asks the user to confirm updating the camera configuration.
        /// </summary>
        bool ConfirmVisionCameraConfigurationUpdate();

        bool ConfirmVisionLicenseNetworkChange();

        /// <summary>
        /// Asks the user to confirm deleting the named classifier model.
        /// </summary>
        bool ConfirmClassifierModelDelete(string modelName);

        /// <summary>
        /// Asks the user to confirm overwriting the named classifier model.
        /// </summary>
        bool ConfirmClassifierModelOverwrite(string modelName);

        bool ConfirmObjectFinderTemplateOverwrite(string modelName);

        bool ConfirmObjectFinderTemplateDelete(string templateName);

        /// <summary>
        /// Asks the user to confirm clearing a camera's pixel calibration.
        /// </summary>
        bool ConfirmVisionClearPixelCalibration();

        #endregion With Answer

        #region Notify

        void NotifyDuplicateProcessName(string processName);

        void NotifyDuplicateToolInstanceName(string processName);

        void NotifyDuplicateModelName(string templateName);

        void NotifyDuplicateObjectFinderTemplateName(string templateName);

        /// <summary>
        /// Notifies the user that a model or template refers to an invalid camera number.
        /// </summary>
        void NotifyInvalidModelOrTemplateCameraNumber(int cameraNumber);

        void NotifyVisionServerVersionUpgrade();

        void NotifyVisionServerLogFileReady();

        #endregion Notify

        #region User Inputs

        void ShowLicenseDisplay();

        void ShowAcquireVideoDisplay(VisionToolInstance visionToolInstance);

        void ShowLightChangeDisplay(VisionToolInstance visionToolInstance);

        void ShowCameraVideoChangeDisplay(RemoteCamera camera);

        /// <summary>
        /// Shows the camera selection for a tool. newCameraNumber is meaningful only when
        /// cameraChanged is true.
        /// </summary>
        void ShowSelectCameraDisplay(VisionToolInstance visionTool, out bool cameraChanged, out int newCameraNumber);

        /// <summary>
        /// Shows the create vision tool UI. setDefaultName controls whether a default name is
        /// proposed, and the name is valid only when the call returns true.
        /// </summary>
        bool ShowCreateVisionToolUI(VisionToolType toolType, bool setDefaultName, out string toolName);

        bool ShowCreateProcessUI(out string processName);

        /// <summary>
        /// Shows the UI for loading one of the given projects. projectName is passed by ref, so the
        /// caller's value is the initial selection.
        /// </summary>
        bool ShowLoadProjectUI(string[] projects, ref string projectName);
        /// <summary>
        /// Shows the project name UI which allows the user to select and existing project
        /// or create a new project.
        /// </summary>
        /// <param name="projects">List of the projects.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <returns><see langword="true" /> if OK is clicked; otherwise, <see langword="false" />.</returns>
        bool ShowGetProjectNameUI(string[] projects, ref string projectName);

        /// <summary>
        /// Shows the camera properties editor for the given scanned cameras.
        /// </summary>
        bool ShowEditCameraPropertiesUI(ScanCamera[] cameras);

        void ShowStereoscopicCalibrationProcess(RemoteCamera camera);

        /// <summary>
        /// Shows the teach offset process. The current offset is the starting point, and newOffset
        /// is valid only when the call returns true.
        /// </summary>
        bool ShowTeachOffsetProcess(IEnumerable<GplProjectData> projectData, RemoteCamera camera, GplTransform currentOffset, out GplTransform newOffset);

        /// <summary>
        /// Shows the vision location process. The location is valid only when the call returns
        /// true.
        /// </summary>
        bool ShowVisionLocationProcess(IEnumerable<GplProjectData> projectData, RemoteCamera camera, out GplTransform location);

        /// <summary>
        /// Shows the UI for picking one of the given cameras. The selected camera is valid only
        /// when the call returns true.
        /// </summary>
        bool ShowCameraSelectionUI(RemoteCamera[] cameras, out RemoteCamera selectedCamera);

        void ShowClassifierModelUI(VisionContext visionContext);

        /// <summary>
        /// Shows the UI for naming a classifier model, seeded with defaultName.
        /// </summary>
        bool ShowClassifierModelNameUI(string defaultName, out string modelName);

        void ShowClassifierTrainProcess(RemoteCamera camera, ClassifierModelInformation model);

        /// <summary>
        /// Shows the vision server scan. The parameter order differs from ShowScanControllersUI,
        /// with the out parameter first.
        /// </summary>
        bool ShowScanVisionServersUI(out string ipAddress, bool allowConnection);

        void ShowObjectFinderTemplateUI(VisionContext visionContext);

        /// <summary>
        /// Shows the UI for naming an object finder template, seeded with defaultName.
        /// </summary>
        bool ShowObjectFinderTemplateNameUI(string defaultName, out string modelName);

        /// <summary>
        /// Shows template training. isNew says whether the template is being created or retrained.
        /// </summary>
        void ShowObjectFinderTemplateTrainProcess(RemoteCamera camera, ObjectFinderTemplateInformation template, bool isNew);

        void ShowCalibrationManagerProcess();

        void ShowVisionToolResultSelection(VisionToolInstance visionToolInstance);

        /// <summary>
        /// Shows the robot to camera calibration of an arm-mounted or fixed camera; the
        /// calibration type says which.
        /// </summary>
        void ShowArmOrFixedCalibrationProcess(RemoteCamera camera, PvCalibrationTypes calibrationType);

        void ShowUpwardCalibrationProcess(RemoteCamera camera);

        void ShowPixelCalibrationProcess(RemoteCamera camera);

        /// <summary>
        /// Shows the visual teach of the slots of a pallet location. Returns true when the operator
        /// finished the process rather than cancelling it.
        /// </summary>
        bool ShowVisionAutoTeachProcess(RemoteCamera camera, LocationData palletLocation, IEnumerable<GplProjectData> projectData);

        /// <summary>
        /// Shows the training of the object finder template that the Finder tool names.
        /// </summary>
        void ShowTemplateTrainingUI(VisionToolInstance toolInstance, RemoteCamera camera);

        /// <summary>
        /// Creates, without showing it, a pendant window jogging the controller's robot.
        /// </summary>
        void CreatePendantDisplay(ControllerHelper controller, out Window window, out PendantViewModel viewModel);

        #endregion User Inputs
    }
}
