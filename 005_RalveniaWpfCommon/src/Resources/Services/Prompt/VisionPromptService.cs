/*
 * Opens the vision program's confirmations, error notices and modal dialogs, and hands the user's
 * answers back through return values and out or ref parameters. The short yes/no and error prompts
 * go through the inherited ShowMessage and AskOkayCancelConfirmation helpers; where a name or
 * number must appear, the text is translated and formatted here first. Each dialog method follows
 * the same order. It builds a view model from the injected services, binds it to a new view, puts
 * the view in a window owned by the active window and blocks in ShowDialog. A callback set on the
 * view model records the choice and closes the window; the method then disposes the view model and
 * writes its outputs.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.StereoRobotInfo;
using Ralvenia.Wpf.Common.Vision.ViewModels;
using Ralvenia.Wpf.Common.Vision.ViewModels.Acquire;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward;
using Ralvenia.Wpf.Common.Vision.ViewModels.Camera;
using Ralvenia.Wpf.Common.Vision.ViewModels.Pendant;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.AutoTeach;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Calibration;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Stereoscopic;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach;
using Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.TemplateTrain;
using Ralvenia.Wpf.Common.Vision.ViewModels.Results;
using Ralvenia.Wpf.Common.Vision.ViewModels.Scan;
using Ralvenia.Wpf.Common.Vision.ViewModels.Selection;
using Ralvenia.Wpf.Common.Vision.Views.Acquire;
using Ralvenia.Wpf.Common.Vision.Views.Calibrations.Pixel;
using Ralvenia.Wpf.Common.Vision.Views.Calibrations.Robot.ArmOrFixed;
using Ralvenia.Wpf.Common.Vision.Views.Calibrations.Robot.Upward;
using Ralvenia.Wpf.Common.Vision.Views.Camera;
using Ralvenia.Wpf.Common.Vision.Views.Pendant;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.AutoTeach;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Calibration;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Classifier;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Locate;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Stereoscopic;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Teach;
using Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.TemplateTrain;
using Ralvenia.Wpf.Common.Vision.Views.Results;
using Ralvenia.Wpf.Common.Vision.Views.Scan;
using Ralvenia.Wpf.Common.Vision.Views.Selection;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// The constructor fills the readonly fields once, and every dialog method passes them on to
    /// the view model it builds. All dialogs opened through one instance therefore share the same
    /// language, logging, settings, notification and vision-engine services. Small prompts use
    /// plain, fixed-size Windows, while larger views go in resizable DisplayWindows. Every one is
    /// centred on, and owned by, whatever window is active when the method is called.
    /// </summary>
    public class VisionPromptService : PromptService, IVisionPromptService, IPromptService
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ISettingsService settingsService;
        private readonly INotificationService notificationService;
        private readonly IGplNameService gplNameService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        private readonly IStereoCalibrationVersionService stereoCalibrationVersionService;
        private readonly ISelectedRobotService selectedRobotService;
        /// <summary>
        /// Held as the concrete PvDiscoveryManager rather than an interface, and read only when the
        /// vision-server scan dialog is built.
        /// </summary>
        private readonly PvDiscoveryManager pvDiscoveryManager;
        /// <summary>
        /// Read only by the stereoscopic calibration dialog, together with the stereo calibration
        /// version service above.
        /// </summary>
        private readonly IStereoCalibrationRobotInfoResolver stereoCalibrationRobotInfoResolver;
        /// <summary>
        /// Passed only to the results display view model, which receives it alongside the tool
        /// instance whose results are shown.
        /// </summary>
        private readonly IResultConverterFactory resultConverterFactory;

        /// <summary>
        /// The language service goes both to the base PromptService and to a field of this class,
        /// because the view models built here take it as a constructor argument. No argument is
        /// checked for null here, so a missing service surfaces only when a method uses it.
        /// </summary>
        public VisionPromptService(ILanguageService languageService, ILogService logService,
            ISettingsService settingsService, INotificationService notificationService, IGplNameService gplNameService,
            IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService,
            IStereoCalibrationVersionService stereoCalibrationVersionService,
            ISelectedRobotService selectedRobotService, PvDiscoveryManager pvDiscoveryManager,
            IStereoCalibrationRobotInfoResolver stereoCalibrationRobotInfoResolver,
            IResultConverterFactory resultConverterFactory) : base(languageService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.settingsService = settingsService;
            this.notificationService = notificationService;
            this.gplNameService = gplNameService;
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.selectedRobotService = selectedRobotService;
            this.pvDiscoveryManager = pvDiscoveryManager;
            this.stereoCalibrationVersionService = stereoCalibrationVersionService;
            this.stereoCalibrationRobotInfoResolver = stereoCalibrationRobotInfoResolver;
            this.resultConverterFactory = resultConverterFactory;
        }

        /// <summary>
        /// Maps the three-button answer onto two flags. Yes gives save true and cancel false; No
        /// gives both false; Cancel gives save false and cancel true. Any other result ShowMessage
        /// might return leaves both flags false, which the caller sees the same as No.
        /// </summary>
        public void AskVisionProjectSave(string projectName, out bool save, out bool cancel)
        {
            MessageBoxResult result = ShowMessage("PV_ProjectSaveAsk_Title", "PV_ProjectSaveAsk_Message",
                MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            save = result == MessageBoxResult.Yes;
            cancel = result == MessageBoxResult.Cancel;
        }

        public bool ConfirmVisionProjectDelete(string projectName)
        {
            // The okay/cancel answer from the base helper comes back unchanged; true means the
            // caller may go ahead.
            return AskOkayCancelConfirmation("Confirm_Title", "PV_ProjectDeleteConfirm_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmVisionProjectOverwrite(string projectName)
        {
            // string.Format fills the first placeholder of the translated text with the project
            // name. If the translated text has no placeholder, the name simply does not appear,
            // and a null name formats as an empty string.
            string message = string.Format(Translate("PV_ProjectOverwrite_Message"), projectName);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmVisionToolDelete(string visionTool)
        {
            string message = string.Format(Translate("PV_VisionToolDeleteConfirm_Message"), visionTool);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Unlike the single-tool prompt, nothing is formatted in, because the question covers
        /// every tool at once.
        /// </summary>
        public bool ConfirmAllVisionToolDelete()
        {
            string message = Translate("PV_VisionToolDeleteAllConfirm_Message");
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmVisionProcessDelete(string process)
        {
            // Same pattern as the tool prompt: the process name is formatted into the translated
            // text and true means confirmed.
            string message = string.Format(Translate("PV_VisionProcessDeleteConfirm_Message"), process);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmVisionProcessToolDelete(string visionTool)
        {
            string message = string.Format(Translate("PV_VisionProcessToolDeleteConfirm_Message"), visionTool);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmVisionThresholdOnImage()
        {
            // This prompt and the four below pass fixed keys with no value formatted in, and
            // return the okay/cancel answer as given.
            return AskOkayCancelConfirmation("Confirm_Title", "PV_ThresholdOnEntireImageConfirm_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmVisionPixelWindowColorTrain()
        {
            return AskOkayCancelConfirmation("Confirm_Title", "PV_PixelWindowColorTrainConfirm_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmVisionClearPixelCalibration()
        {
            return AskOkayCancelConfirmation("Confirm_Title", "PV_ClearPixelCalibrationConfirm_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmVisionCameraConfigurationUpdate()
        {
            return AskOkayCancelConfirmation("Confirm_Title", "PV_CameraConfigurationChange_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmVisionLicenseNetworkChange()
        {
            return AskOkayCancelConfirmation("Confirm_Title", "PV_LicenseNetworkChange_Message",
                MessageBoxImage.Question);
        }

        public bool ConfirmClassifierModelDelete(String modelName)
        {
            // Uses System.String, which is the same type as the string keyword used elsewhere; the
            // model name fills the translated text's placeholder.
            String message = String.Format(Translate("PV_ClassifierModelDeleteConfirm_Message"), modelName);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmClassifierModelOverwrite(String modelName)
        {
            String message = String.Format(Translate("PV_ClassifierModelOverwriteConfirm_Message"), modelName);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmObjectFinderTemplateOverwrite(String templateName)
        {
            // True lets the caller overwrite the named template; false leaves the existing one
            // untouched as far as this method is concerned.
            String message = String.Format(Translate("PV_ObjectFinderTemplateOverwriteConfirm_Message"), templateName);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmObjectFinderTemplateDelete(String modelName)
        {
            String message = String.Format(Translate("PV_ObjectFinderTemplateDeleteConfirm_Message"), modelName);
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public void NotifyDuplicateProcessName(string processName)
        {
            // Error notices use the OK button and the error icon and discard ShowMessage's result,
            // so the method returns only after the user dismisses the box. Any follow-up, such as
            // asking for another name, is up to the caller.
            string message = string.Format(Translate("PV_DuplicateProcess_Message"), processName);
            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void NotifyDuplicateToolInstanceName(string toolInstanceName)
        {
            string message = string.Format(Translate("PV_DuplicateToolInstance_Message"), toolInstanceName);
            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void NotifyDuplicateModelName(string modelName)
        {
            string message = string.Format(Translate("PV_DuplicateClassifierModel_Message"), modelName);
            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void NotifyDuplicateObjectFinderTemplateName(string templateName)
        {
            string message = string.Format(Translate("PV_DuplicateObjectFinderTemplate_Message"), templateName);
            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void NotifyInvalidModelOrTemplateCameraNumber(int cameraNumber)
        {
            // The camera number is an int, so string.Format renders it with the current culture's
            // number format; for example, 3 appears as "3" in the message.
            string message = string.Format(Translate("PV_InvalidModelCameraNumber_Message"), cameraNumber);
            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void NotifyVisionServerVersionUpgrade()
        {
            // Success notices pass both caption and message as keys and ignore the result, so they
            // act only as information boxes.
            ShowMessage("Success_Caption", "PV_VisionServerVersionUpgrade", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void NotifyVisionServerLogFileReady()
        {
            ShowMessage("Success_Caption", "PV_VisionServerLogReady", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowLicenseDisplay()
        {
            // The view model also receives this service. Its Close action is wired to the window,
            // and ShowDialog blocks until the window closes, either through that action or the
            // title bar. The view model is disposed only after that, so it stays alive for as long
            // as the window shows it.
            LicenseViewModel viewModel = new LicenseViewModel(languageService, logService, this, visionEngineClientService);
            LicenseView view = new LicenseView();
            view.DataContext = viewModel;

            // A fixed 450 by 195 window with no resize grip; Owner comes from
            // WindowUtils.GetActiveWindow at call time, which CenterOwner uses for placement.
            Window window = new Window
            {
                Content = view,
                Height = 195.0,
                Width = 450.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_LicenseView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Must be assigned before ShowDialog, because ShowDialog does not return until the
            // window has closed; an action set afterwards would never run.
            viewModel.Close = () => window.Close();
            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowAcquireVideoDisplay(VisionToolInstance visionToolInstance)
        {
            // Same lifecycle as the license dialog, but in a resizable DisplayWindow. The tool
            // instance goes to the view model, and nothing is returned to the caller.
            AcquireVideoViewModel viewModel = new AcquireVideoViewModel(languageService, logService,
                visionEngineClientService, visionToolInstance);
            AcquireVideoView view = new AcquireVideoView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 550.0,
                Width = 450.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_AcquireVideoView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = () => window.Close();
            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowLightChangeDisplay(VisionToolInstance visionToolInstance)
        {
            // Same lifecycle again, with a shorter 175-pixel window; the tool instance is handed
            // to the view model and no result is read back.
            LightChangeViewModel viewModel = new LightChangeViewModel(languageService, logService, visionEngineClientService, visionToolInstance);
            LightChangeView view = new LightChangeView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 175.0,
                Width = 450.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_LightChangeView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = () => window.Close();
            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowCameraVideoChangeDisplay(RemoteCamera camera)
        {
            // Takes a RemoteCamera rather than a tool instance, and shows the same title key as
            // the acquire-video dialog.
            CameraVideoViewModel viewModel = new CameraVideoViewModel(languageService, logService,
                visionEngineClientService, camera);
            CameraVideoView view = new CameraVideoView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 550.0,
                Width = 450.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_AcquireVideoView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = () => window.Close();
            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowSelectCameraDisplay(VisionToolInstance visionTool, out bool cameraChanged, out int newCameraNumber)
        {
            // Both outputs are set at the start, so they hold defined values on every path:
            // cameraChanged false and newCameraNumber -1 unless the user accepts.
            cameraChanged = false;
            newCameraNumber = -1;

            CameraChangeViewModel viewModel = new CameraChangeViewModel(languageService, logService, visionEngineClientService, visionTool);
            CameraChangeView view = new CameraChangeView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 195.0,
                Width = 450.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_CameraChangeView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Starts false, so closing the window with its own close button, which never runs the
            // callback, counts as no change.
            bool wasChanged = false;

            // This Close takes an accept flag. The lambda stores it in the captured local before
            // closing, so the code after ShowDialog can read it.
            viewModel.Close = (accept) =>
            {
                wasChanged = accept;
                window.Close();
            };

            window.ShowDialog();

            cameraChanged = wasChanged;

            // SelectedCamera is read before Dispose below, while the view model is still usable.
            // For example, accepting a camera numbered 2 gives cameraChanged true and
            // newCameraNumber 2.
            if (cameraChanged)
            {
                newCameraNumber = viewModel.SelectedCamera.CameraNumber;
            }

            viewModel.Dispose();
        }

        public bool ShowCreateVisionToolUI(VisionToolType toolType, bool setDefaultName, out string toolName)
        {
            // The view model gets the tool type's resource name and display name along with the
            // name service. On accept the method returns true with the trimmed name; otherwise it
            // returns false with an empty string.
            VisionObjectNameViewModel viewModel = new VisionObjectNameViewModel(languageService, logService, gplNameService, toolType.ResourceName, toolType.DisplayName);

            // The proposed name comes from VisionToolUtils.GetDefaultToolName and is worked out
            // against the tool instances the vision engine client already holds. Without this flag
            // the name box starts from whatever the view model sets.
            if (setDefaultName)
            {
                viewModel.NewName = VisionToolUtils.GetDefaultToolName(toolType, visionEngineClientService.VisionToolInstances);
            }

            VisionObjectNameView view = new VisionObjectNameView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 130,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_VisionObjectNameView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;

            // The name is trimmed inside the callback while the view model is still alive; for
            // example, "  Locate1 " comes back as "Locate1". On reject, selectedName stays empty.
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                }
                window.Close();
            };

            window.ShowDialog();
            // Dispose runs before the outputs are written. That order works here because the
            // callback has already copied the name into a local.
            viewModel.Dispose();

            toolName = selectedName;
            return selectionMade;
        }

        public bool ShowCreateProcessUI(out string processName)
        {
            // Same flow as the tool-name dialog, with the fixed resource name "process" and the
            // translated PV_Process label. No default name is set here.
            VisionObjectNameViewModel viewModel = new VisionObjectNameViewModel(languageService, logService, gplNameService, 
                "process", languageService.GetLanguageText("PV_Process"));
            VisionObjectNameView view = new VisionObjectNameView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 125,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_VisionObjectNameView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            processName = selectedName;
            return selectionMade;
        }

        public bool ShowLoadProjectUI(string[] projects, ref string projectName)
        {
            // projectName goes in as the preselected project and, being ref, changes only on
            // accept. The final false argument separates this dialog from ShowGetProjectNameUI,
            // which passes true and reads NewProjectName instead of SelectedProject.
            SelectProjectViewModel viewModel = new SelectProjectViewModel(languageService, logService, gplNameService, projects, projectName, false);
            SelectProjectView view = new SelectProjectView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 250,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_SelectProjectView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedProject = string.Empty;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedProject = viewModel.SelectedProject;
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            // Guarded so that a cancel does not replace the caller's name with the empty string
            // still held in selectedProject.
            if (selectionMade)
            {
                projectName = selectedProject;
            }

            return selectionMade;
        }

        public bool ShowGetProjectNameUI(string[] projects, ref string projectName)
        {
            // The same project dialog with the last constructor flag set to true. The answer is
            // taken from NewProjectName, and the ref rule of ShowLoadProjectUI applies: the
            // caller's name is kept on cancel.
            SelectProjectViewModel viewModel = new SelectProjectViewModel(languageService, logService, gplNameService, projects, projectName, true);
            SelectProjectView view = new SelectProjectView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 250,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_SelectProjectView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedProject = string.Empty;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedProject = viewModel.NewProjectName;
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            if (selectionMade)
            {
                projectName = selectedProject;
            }

            return selectionMade;
        }

        public bool ShowEditCameraPropertiesUI(ScanCamera[] cameras)
        {
            // Only the accept flag comes back. The cameras array goes to the view model, and
            // nothing from it is read back here after the dialog closes.
            CameraPropertiesViewModel viewModel = new CameraPropertiesViewModel(languageService, logService, cameras);
            CameraPropertiesView view = new CameraPropertiesView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 285.0,
                Width = 500.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_CameraPropertiesView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            return selectionMade;
        }

        public void ShowStereoscopicCalibrationProcess(RemoteCamera camera)
        {
            StereoscopicCalibrationViewModel viewModel = new StereoscopicCalibrationViewModel(languageService, logService,
                notificationService, settingsService, visionEngineClientService, robotVisionCalibrationService,
                stereoCalibrationVersionService, stereoCalibrationRobotInfoResolver, camera);
            // RobotNumber is taken from the selected-robot service after construction and before
            // the window opens. The offset, locate, template-training, classifier and auto-teach
            // dialogs do the same.
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;

            // The view takes the notification service directly, as do the other calibration and
            // process views built below.
            StereoscopicCalibrationView view = new StereoscopicCalibrationView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 650.0,
                Width = 850.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_RobotVisionCalibration_StereoscopicArm_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // The okay flag is dropped, since this method returns nothing and reports no outcome
            // to the caller.
            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public bool ShowTeachOffsetProcess(IEnumerable<GplProjectData> projectData, RemoteCamera camera, GplTransform currentOffset, out GplTransform newOffset)
        {
            // newOffset gets its own GplTransform built from currentOffset, and the process
            // settings get another one. On cancel, the caller therefore receives an instance
            // separate from the one the dialog worked on.
            newOffset = new GplTransform(currentOffset);

            OffsetTeachCalibrationViewModel viewModel = new OffsetTeachCalibrationViewModel(languageService, logService,
                notificationService, settingsService, visionEngineClientService, robotVisionCalibrationService,
                projectData, camera);
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;
            viewModel.Process.Settings.Offset = new GplTransform(currentOffset);

            OffsetTeachCalibrationView view = new OffsetTeachCalibrationView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 900.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_RobotVisionCalibration_OffsetTeach_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Starts true, so both closing without the callback and a callback with okay false
            // read as a cancel.
            bool wasCanceled = true;

            viewModel.Close = (okay) => 
            {
                wasCanceled = !okay;
                window.Close();
            };

            window.ShowDialog();

            if(!wasCanceled)
            {
                // On accept, the Offset object held by the process settings is returned itself,
                // and it is read before the view model is disposed.
                newOffset = viewModel.Process.Settings.Offset;
            }

            viewModel.Dispose();

            return !wasCanceled;
        }

        public bool ShowVisionLocationProcess(IEnumerable<GplProjectData> projectData, RemoteCamera camera, out GplTransform location)
        {
            // location stays null unless the user accepts. On accept it is the process settings'
            // VisionTargetPosition, read before Dispose.
            location = null;

            LocateCalibrationViewModel viewModel = new LocateCalibrationViewModel(languageService, logService,
                notificationService, settingsService, visionEngineClientService, robotVisionCalibrationService,
                projectData, camera);
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;

            LocateCalibrationView view = new LocateCalibrationView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 900.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_RobotVisionCalibration_Locate_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool wasCanceled = true;

            viewModel.Close = (okay) => 
            {
                wasCanceled = !okay;
                window.Close();
            };

            window.ShowDialog();

            if (!wasCanceled)
            {
                location = viewModel.Process.Settings.VisionTargetPosition;
            }

            viewModel.Dispose();

            return !wasCanceled;
        }

        public bool ShowCameraSelectionUI(RemoteCamera[] cameras, out RemoteCamera selectedCamera)
        {
            // selectedCamera is null on every path except an accepted close.
            selectedCamera = null;

            SelectCameraViewModel viewModel = new SelectCameraViewModel(languageService, logService, cameras);
            SelectCameraView view = new SelectCameraView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 300.0,
                Width = 300.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_SelectCamera_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool wasAccepted = false;
            RemoteCamera acceptedCamera = null;

            // The view model's SelectedCamera is captured on every close through the callback,
            // accepted or not, but it is passed out only when accept was true.
            viewModel.SelectionMode = (accept) =>
            {
                wasAccepted = accept;
                acceptedCamera = viewModel.SelectedCamera;
                window.Close();
            };

            window.ShowDialog();

            if (wasAccepted)
            {
                selectedCamera = acceptedCamera;
            }

            viewModel.Dispose();

            return wasAccepted;
        }

        public void ShowClassifierModelUI(VisionContext visionContext)
        {
            // The vision context is handed to the view model; Close takes no flag and nothing is
            // returned.
            ClassifierModelsViewModel viewModel = new ClassifierModelsViewModel(languageService, logService, visionContext);
            ClassifierModelsView view = new ClassifierModelsView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 300,
                Width = 500,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_ViewClassifierModels_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = () => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public bool ShowObjectFinderTemplateNameUI(string defaultName, out string templateName)
        {
            // The resource name is "objectfinder", and the label reuses the translated
            // template-list title.
            VisionObjectNameViewModel viewModel = new VisionObjectNameViewModel(languageService, logService, 
                gplNameService, "objectfinder", Translate("PV_ViewObjectFinderTemplates_Title"));
            // Set after construction, so it replaces any starting name the view model chose. If
            // the user accepts, the trimmed text is returned, which may differ from defaultName.
            viewModel.NewName = defaultName;

            VisionObjectNameView view = new VisionObjectNameView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 130,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_VisionObjectNameView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            templateName = selectedName;
            return selectionMade;
        }

        public void ShowObjectFinderTemplateTrainProcess(RemoteCamera camera, ObjectFinderTemplateInformation template, bool isNew)
        {
            // The camera's marker mode is saved here and switched to EncodedAndUnEncoded for the
            // training session, then restored at the end.
            RemoteCameraMarkerMode currentMode = camera.CurrentMode;
            camera.CurrentMode = RemoteCameraMarkerMode.EncodedAndUnEncoded;

            // isNew and the template go to the view model unchanged; ShowTemplateTrainingUI calls
            // this with isNew false for a template that already exists.
            ObjectFinderTemplateTrainViewModel viewModel = new ObjectFinderTemplateTrainViewModel(languageService,
                logService, notificationService, settingsService, visionEngineClientService, robotVisionCalibrationService,
                camera, template, isNew);
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;

            ObjectFinderTemplateTrainView view = new ObjectFinderTemplateTrainView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 850.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_ObjectFinderTemplateTrain_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();

            // Restored last, after Dispose, so the view model's teardown still runs with the
            // training mode in place and the caller gets the camera back in its earlier mode.
            camera.CurrentMode = currentMode;
        }

        public void ShowObjectFinderTemplateUI(VisionContext visionContext)
        {
            // Same shape as the classifier model list: the vision context goes in, a flag-free
            // Close shuts the window, and nothing comes back.
            ObjectFinderTemplatesViewModel viewModel = new ObjectFinderTemplatesViewModel(languageService,
                logService, visionContext);
            ObjectFinderTemplatesView view = new ObjectFinderTemplatesView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 300,
                Width = 500,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_ViewObjectFinderTemplates_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = () => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public bool ShowClassifierModelNameUI(string defaultName, out string modelName)
        {
            // Mirrors the object-finder name dialog with the resource name "classifier";
            // defaultName fills the box and the trimmed answer returns on accept.
            VisionObjectNameViewModel viewModel = new VisionObjectNameViewModel(languageService, logService, 
                gplNameService, "classifier", Translate("PV_ViewClassifierModels"));
            viewModel.NewName = defaultName;

            VisionObjectNameView view = new VisionObjectNameView();
            view.DataContext = viewModel;

            Window window = new Window
            {
                Content = view,
                Height = 130,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_VisionObjectNameView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;

            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            modelName = selectedName;
            return selectionMade;
        }

        public void ShowClassifierTrainProcess(RemoteCamera camera, ClassifierModelInformation model)
        {
            // Uses the same marker-mode save, switch and restore as template training, so the
            // camera's earlier mode is back in place once the method returns.
            RemoteCameraMarkerMode currentMode = camera.CurrentMode;
            camera.CurrentMode = RemoteCameraMarkerMode.EncodedAndUnEncoded;

            ClassifierCalibrationViewModel viewModel = new ClassifierCalibrationViewModel(languageService, logService,
                notificationService, settingsService, visionEngineClientService, robotVisionCalibrationService, camera,
                model);
            // The selected robot is set on the classifier process before the window opens, and the
            // model identifies which classifier the view model works on.
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;

            ClassifierCalibrationView view = new ClassifierCalibrationView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 850.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_ClassifierTrain_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();

            camera.CurrentMode = currentMode;
        }

        public bool ShowScanVisionServersUI(out string ipAddress, bool allowConnection)
        {
            // ipAddress starts empty; allowConnection is forwarded to the view model, and the view
            // model also receives this service and the discovery manager.
            ipAddress = string.Empty;
            ScanVisionServersViewModel viewModel = new ScanVisionServersViewModel(languageService,
                logService, notificationService, this, pvDiscoveryManager, allowConnection);

            ScanVisionServersView view = new ScanVisionServersView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 400,
                Width = 600,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_ScanVisionServersView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool connectSelected = false;
            string addressSelected = string.Empty;

            // The method returns true only when the dialog ends through PerformDone with connect
            // set; closing the window any other way leaves connectSelected false.
            viewModel.PerformDone = (connect) =>
            {
                connectSelected = connect;
                if (connect)
                {
                    // With no server selected, the null-conditional yields null, and that null is
                    // what ipAddress receives even though the method returns true.
                    addressSelected = viewModel.SelectedVisionServer?.IpAddress;
                }
                window.Close();
            };

            window.ShowDialog();
            viewModel.Dispose();

            if (connectSelected)
            {
                ipAddress = addressSelected;
            }

            return connectSelected;
        }

        public void ShowCalibrationManagerProcess()
        {
            // Built with the calibration service's Helper rather than the service itself. Unlike
            // the process dialogs, no robot number is set, and the okay flag of Close is ignored.
            CalibrationManagerViewModel viewModel = new CalibrationManagerViewModel(languageService, logService, notificationService, settingsService, visionEngineClientService,
                robotVisionCalibrationService.Helper);

            CalibrationManagerView view = new CalibrationManagerView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 850.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_CalibrationManagerView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowVisionToolResultSelection(VisionToolInstance visionToolInstance)
        {
            // The results view model gets the converter factory and the tool instance; the window
            // shows the results and reports nothing back.
            VisionResultsDisplayViewModel viewModel = new VisionResultsDisplayViewModel(languageService, logService,
                resultConverterFactory, visionToolInstance);
            VisionResultsDisplayView view = new VisionResultsDisplayView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 400.0,
                Width = 550.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_VisionResultsDisplayView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowArmOrFixedCalibrationProcess(RemoteCamera camera, PvCalibrationTypes calibrationType)
        {
            // The calibration type goes unchanged to the view model, and no robot number is set
            // here. Any type other than ArmCamera gets the fixed-camera title.
            ArmOrFixedCalibrationViewModel viewModel = new ArmOrFixedCalibrationViewModel(languageService, logService,
                notificationService, settingsService, this, visionEngineClientService, robotVisionCalibrationService,
                camera, calibrationType);

            ArmOrFixedCalibrationView view = new ArmOrFixedCalibrationView(notificationService);
            view.DataContext = viewModel;

            // The title names which of the two calibrations runs.
            string title = calibrationType == PvCalibrationTypes.ArmCamera
                ? "PV_RobotVisionCalibration_ArmCamera_Title"
                : "PV_RobotVisionCalibration_FixedCamera_Title";

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 900.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText(title),
                Owner = WindowUtils.GetActiveWindow()
            };

            // The calibration is recorded on the controller and the vision server as it runs, so
            // nothing is handed back and the okay flag is ignored.
            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        public void ShowUpwardCalibrationProcess(RemoteCamera camera)
        {
            // Same construction as the arm-or-fixed calibration, without a calibration type; the
            // view model again receives this service, and nothing is returned.
            UpwardCalibrationViewModel viewModel = new UpwardCalibrationViewModel(languageService, logService,
                notificationService, settingsService, this, visionEngineClientService, robotVisionCalibrationService,
                camera);

            UpwardCalibrationView view = new UpwardCalibrationView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 900.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_RobotVisionCalibration_Upward_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            viewModel.Close = (okay) => window.Close();

            window.ShowDialog();

            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the camera's pixel calibration, its image size and millimetres per pixel; the
        /// camera is the view's data.
        /// </summary>
        public void ShowPixelCalibrationProcess(RemoteCamera camera)
        {
            // There is no view model here: the camera object itself is the binding source, so
            // there is no close callback to set and nothing to dispose afterwards.
            PixelCalibrationView view = new PixelCalibrationView();
            view.DataContext = camera;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 250.0,
                Width = 350.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_PixelCalibration_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            window.ShowDialog();
        }

        public bool ShowVisionAutoTeachProcess(RemoteCamera camera, LocationData palletLocation, IEnumerable<GplProjectData> projectData)
        {
            // The pallet location, project data and camera go into the view model. The returned
            // flag is the only outcome, and no taught value is read back here.
            AutoTeachViewModel viewModel = new AutoTeachViewModel(languageService, logService, notificationService,
                settingsService, visionEngineClientService, robotVisionCalibrationService, palletLocation, projectData, camera);
            viewModel.Process.Settings.RobotNumber = selectedRobotService.SelectedRobot;

            AutoTeachView view = new AutoTeachView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow
            {
                Content = view,
                Height = 700.0,
                Width = 900.0,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("PV_AutoTeach_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Closing the window without the callback counts as a cancel.
            bool wasCanceled = true;

            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                window.Close();
            };

            window.ShowDialog();

            viewModel.Dispose();

            return !wasCanceled;
        }

        /// <summary>
        /// The Finder tool names its template in a property such as TemplateName; a tool naming
        /// no saved template has nothing to train, and nothing is shown.
        /// </summary>
        public void ShowTemplateTrainingUI(VisionToolInstance toolInstance, RemoteCamera camera)
        {
            // Matching ignores case at both ends, so "TemplateName" and "templateName" both
            // qualify. When several properties fit, the first in the Properties order wins.
            VisionToolInstanceProperty property = toolInstance.Properties.FirstOrDefault(p =>
                p.PropertyName.StartsWith("Template", StringComparison.OrdinalIgnoreCase) &&
                p.PropertyName.EndsWith("Name", StringComparison.OrdinalIgnoreCase));
            // With no matching property, templateName stays null.
            string templateName = property?.CurrentValueAsCustom;

            // The empty check sits inside the predicate, so a null or empty name matches no
            // template and the lookup yields null. Otherwise the names are compared with ==, which
            // is ordinal and case-sensitive.
            ObjectFinderTemplateInformation template = visionEngineClientService.ObjectFinderTemplates
                .FirstOrDefault(t => !string.IsNullOrEmpty(templateName) && t.Name == templateName);
            if (template == null)
            {
                return;
            }

            // Reuses the full training flow, including the marker-mode switch and restore, with
            // isNew false because the template already exists.
            ShowObjectFinderTemplateTrainProcess(camera, template, false);
        }

        /// <summary>
        /// Built as UIRobotProcess builds its pendant: owned by the active window, 400 by 650 and
        /// off the taskbar. The caller shows and closes it.
        /// </summary>
        public void CreatePendantDisplay(ControllerHelper controller, out Window window, out PendantViewModel viewModel)
        {
            // A JogControllerDriver is built around the same controller and language service and
            // passed to the view model along with the controller itself. No Close callback is set,
            // and this method neither shows the window nor disposes the view model.
            viewModel = new PendantViewModel(languageService, logService, new JogControllerDriver(languageService, controller), controller);

            PendantView view = new PendantView
            {
                DataContext = viewModel
            };

            // Nothing is shown here: the window is only built with its owner and title taken at
            // call time, then handed back through the out parameter.
            window = new Window
            {
                Content = view,
                Height = 650,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("PV_PendantView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };
        }
    }
}
