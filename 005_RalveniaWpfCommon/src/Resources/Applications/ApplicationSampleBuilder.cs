/*
 * Builds and shows modal dialogs that generate pick-and-place application samples. The static
 * variant needs no vision. The dual stereo and object finder variants first set up a temporary
 * vision project saved under ApplicatonSample_VisionProjectName. For those two variants the caller
 * must run the matching Prepare method before Generate: Prepare stores the project information in
 * a field that Generate reads, and Generate throws if that field is still null. Prepare deletes
 * any leftover sample project, records the active project's name, saves and clears that project,
 * then builds the tools and processes and saves them as the sample project. Generate shows the
 * dialog for the robot selected for jogging and, once it closes, deletes the sample project; the
 * recorded project is reloaded only when the dialog was cancelled.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.PickPlace;
using Ralvenia.Wpf.Common.Resources.Applications.Views.DualStereo;
using Ralvenia.Wpf.Common.Resources.Applications.Views.ObjectFinder;
using Ralvenia.Wpf.Common.Resources.Applications.Views.PickPlace;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Drivers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using System;
using System.Linq;
using System.Windows;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.Resources.Applications
{
    /// <summary>
    /// Each dialog gets its own robot process driver and visualizer helper, while the injected
    /// managers and services are passed unchanged to every view model this class creates.
    /// </summary>
    public class ApplicationSampleBuilder : IApplicationSampleBuilder
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly INotificationService notificationService;
        private readonly IGplNameService nameService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly JogControlManager jogControlManager;
        private readonly JogToManager jogToManager;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        private readonly ControllerHelper controllerHelper;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        /// <summary>
        /// Invoked once per dialog, so each view model receives the helper produced by that call
        /// rather than one kept by this class.
        /// </summary>
        private readonly Func<RobotVisualizerHelper> visualizerHelperFactory;
        /// <summary>
        /// Used for every project, tool and process operation on the vision engine; it is built in
        /// the constructor from the same client service rather than injected.
        /// </summary>
        private readonly VisionProjectClientHelper visionProjectClientHelper;
        /// <summary>
        /// Set by PrepareDualStereoPickAndPlace and required to be non-null by
        /// GenerateDualStereoPickAndPlace; no code in this class sets it back to null.
        /// </summary>
        private DualStereoVisionProjectInformation? dualStereoVisionProjectInformation;
        /// <summary>
        /// Set by PrepareObjectFinderPickAndPlace and required to be non-null by
        /// GenerateObjectFinderPickAndPlace, in the same way as the dual stereo field above.
        /// </summary>
        private ObjectFinderVisionProjectInformation? objectFinderVisionProjectInformation;

        #region Vision Sample Constants
        /// <summary>
        /// Both Prepare methods delete any project with this name before building a new one under
        /// it, and RestoreOriginalVisionProject never reloads a project whose name matches it,
        /// ignoring case.
        /// </summary>
        private const string ApplicatonSample_VisionProjectName = "@App_sample";
        /// <summary>
        /// Base names for the sample's tools and processes; the dual stereo path appends an
        /// underscore and the camera number, while the object finder path uses them unchanged.
        /// </summary>
        private const string ApplicatonSample_VisionAcquireToolName = "acquire";
        private const string ApplicatonSample_VisionFiducialToolName = "fiducial";
        private const string ApplicatonSample_VisionProcessName = "process";
        /// <summary>
        /// These two names are used only by the object finder sample.
        /// </summary>
        private const string ApplicatonSample_ObjectFinderToolName = "object_finder";
        private const string ApplicatonSample_ObjectFinderProcessName = "process_object_finder";
        #endregion

        public ApplicationSampleBuilder(ILanguageService languageService,
                                        ILogService logService,
                                        INotificationService notificationService,
                                        IGplNameService nameService,
                                        IStatementRegistry statementRegistry,
                                        IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator,
                                        IRobotDescriptorContext robotDescriptorContext,
                                        JogControlManager jogControlManager,
                                        JogToManager jogToManager,
                                        ProjectManager projectManager,
                                        GpoDataManager gpoDataManager,
                                        SequenceDataManager sequenceDataManager,
                                        VisualDisplayDataManager visualDisplayDataManager,
                                        ControllerHelper controllerHelper,
                                        IVisionEngineClientService visionEngineClientService,
                                        IRobotVisionCalibrationService robotVisionCalibrationService,
                                        Func<RobotVisualizerHelper> visualizerHelperFactory)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.nameService = nameService;
            this.statementRegistry = statementRegistry;
            this.applicationSampleProjectFileGenerator = applicationSampleProjectFileGenerator;
            this.robotDescriptorContext = robotDescriptorContext;
            this.jogControlManager = jogControlManager;
            this.jogToManager = jogToManager;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            this.controllerHelper = controllerHelper;
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.visualizerHelperFactory = visualizerHelperFactory;
            visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }


        public void GenerateStaticPickAndPlace()
        {
            // The sample runs on the robot selected for jogging, as the teach dialogs do.
            int robotNumber = new SelectedRobotService(jogControlManager).SelectedRobot;
            // A new driver is created for each dialog and bound to the robot number read just
            // above, so a later change of the selected robot does not affect this dialog.
            var driver = new CalvobexRobotProcessDriver(languageService, robotDescriptorContext, controllerHelper, robotNumber);
            var visualizerHelper = visualizerHelperFactory();
            var viewModel = new PickPlaceViewModel(languageService, logService, notificationService, nameService, statementRegistry, applicationSampleProjectFileGenerator, driver, jogControlManager, jogToManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, visualizerHelper, controllerHelper, robotNumber);
            var view = new PickPlaceView(notificationService);
            view.DataContext = viewModel;

            // The dialog is owned by the currently active window and centred on it, which keeps it
            // above that window; it does not appear in the taskbar.
            var window = new Window
            {
                Content = view,
                Height = 650,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_PickPlaceView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // The accept flag is ignored here because the static sample has no vision project to
            // keep or discard.
            viewModel.Close = (accept) =>
            {
                window.Close();
            };

            // ShowDialog blocks until the window closes, so the view model is disposed only after
            // the dialog is gone.
            window.ShowDialog();
            viewModel.Dispose();
        }

        public bool CanGenerateDualStereoPickAndPlace()
        {
            // Both vision samples need an active controller and a connected vision engine before
            // they can be prepared or generated.
            return controllerHelper.IsActive &&
                   visionEngineClientService.IsConnected;
        }

        public void PrepareDualStereoPickAndPlace()
        {
            // Removes a sample project left over from an earlier run before a new one is built
            // under the same name.
            visionProjectClientHelper.DeleteProject(ApplicatonSample_VisionProjectName);
            // The active project name is captured before SaveAndClearActiveProject so that
            // cancelling the dialog can reload it later.
            dualStereoVisionProjectInformation = new DualStereoVisionProjectInformation(visionEngineClientService.ActiveProjectName, ApplicatonSample_VisionProjectName);
            visionProjectClientHelper.SaveAndClearActiveProject();
            // For each camera this builds one acquisition tool, one fiducial locator tool and one
            // process that joins them. If StringUtils.ToString renders 1 as "1", camera 1 yields
            // acquire_1, fiducial_1 and process_1.
            for (int i = 0; i < visionEngineClientService.Cameras.Length; i++)
            {
                var camera = visionEngineClientService.Cameras[i];
                var postFix = "_" + StringUtils.ToString(camera.CameraNumber);
                var acquisitionToolName = ApplicatonSample_VisionAcquireToolName + postFix;
                var fiducialLocatorToolName = ApplicatonSample_VisionFiducialToolName + postFix;
                var processName = ApplicatonSample_VisionProcessName + postFix;
                visionProjectClientHelper.CreateAcquisitionTool(camera.CameraNumber, acquisitionToolName);
                visionProjectClientHelper.CreateFiducialLocatorTool(camera.CameraNumber, fiducialLocatorToolName);
                // The process receives the acquisition tool first and the fiducial locator second,
                // in the order of this array.
                visionProjectClientHelper.CreateProcess(processName, new string[] { acquisitionToolName, fiducialLocatorToolName });
                // Records the camera together with its tool and process names so the dual stereo
                // view model can address each camera's tools.
                dualStereoVisionProjectInformation.AddCameraDetails(camera, acquisitionToolName, fiducialLocatorToolName, processName);
            }
            // The project is saved under the sample name, which is the name the later cleanup
            // deletes.
            visionProjectClientHelper.SaveProject(ApplicatonSample_VisionProjectName);
        }

        public void GenerateDualStereoPickAndPlace()
        {
            // Prepare must have run first; without it there is no project information to give the
            // view model.
            if (dualStereoVisionProjectInformation == null)
            {
                throw new InvalidOperationException();
            }

            int robotNumber = new SelectedRobotService(jogControlManager).SelectedRobot;
            var driver = new CalvobexRobotProcessDriver(languageService, robotDescriptorContext, controllerHelper, robotNumber);
            var visualizerHelper = visualizerHelperFactory();
            var viewModel = new DualStereoViewModel(languageService, logService, notificationService, nameService, statementRegistry, visionEngineClientService, robotVisionCalibrationService, applicationSampleProjectFileGenerator, driver, jogControlManager, jogToManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, visualizerHelper, controllerHelper, dualStereoVisionProjectInformation, robotNumber);
            var view = new DualStereoView(notificationService);
            view.DataContext = viewModel;

            var window = new Window
            {
                Content = view,
                Height = 650,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_DualStereoView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Starts as true, so a window closed without the view model calling Close, for example
            // from the title bar, is treated as a cancel.
            var wasCanceled = true;
            viewModel.Close = (accept) =>
            {
                wasCanceled = !accept;
                window.Close();
            };
            window.ShowDialog();
            viewModel.Dispose();

            if (wasCanceled)
            {
                // The names are copied into locals so the dispatched delegate uses the values read
                // here, not whatever the field holds when the delegate runs.
                var projectToDelete = dualStereoVisionProjectInformation.ProjectName;
                var projectToRestore = dualStereoVisionProjectInformation.OriginalProjectName;
                // On cancel, the sample project is deleted and the project that was active before
                // Prepare is loaded again.
                Application.Current.Dispatcher.SafeInvoke(() => RestoreOriginalVisionProject(projectToDelete, projectToRestore));
            }
            else
            {
                var projectToDelete = dualStereoVisionProjectInformation.ProjectName;
                // On accept, only the sample project is deleted; the project that was active
                // before Prepare is not reloaded on this path.
                Application.Current.Dispatcher.SafeInvoke(() => DeleteVisionProject(projectToDelete));
            }
        }

        public bool CanGenerateObjectFinderPickAndPlace()
        {
            return controllerHelper.IsActive &&
                   visionEngineClientService.IsConnected;
        }

        public void PrepareObjectFinderPickAndPlace()
        {
            visionProjectClientHelper.DeleteProject(ApplicatonSample_VisionProjectName);
            var originalProjectName = visionEngineClientService.ActiveProjectName;
            visionProjectClientHelper.SaveAndClearActiveProject();
            // The object finder sample uses only the camera whose number is 2.
            var camera = visionEngineClientService.Cameras.FirstOrDefault(c => c.CameraNumber == 2);
            var acquisitionToolName = ApplicatonSample_VisionAcquireToolName;
            var fiducialLocatorToolName = ApplicatonSample_VisionFiducialToolName;
            var fiducialLocatorProcessName = ApplicatonSample_VisionProcessName;
            var objectFinderToolName = ApplicatonSample_ObjectFinderToolName;
            var objectFinderProcessName = ApplicatonSample_ObjectFinderProcessName;
            // Unlike the dual stereo path, the tool names get no camera suffix because only one
            // camera is involved.
            visionProjectClientHelper.CreateAcquisitionTool(camera.CameraNumber, acquisitionToolName);
            visionProjectClientHelper.CreateFiducialLocatorTool(camera.CameraNumber, fiducialLocatorToolName);
            // Two processes share the one acquisition tool: this one pairs it with the fiducial
            // locator, and the next pairs it with the object finder.
            visionProjectClientHelper.CreateProcess(fiducialLocatorProcessName, new string[] { acquisitionToolName, fiducialLocatorToolName });
            visionProjectClientHelper.CreateObjectFinderTool(camera.CameraNumber, objectFinderToolName);
            visionProjectClientHelper.CreateProcess(objectFinderProcessName, new string[] { acquisitionToolName, objectFinderToolName });

            // ActiveProjectName was read before SaveAndClearActiveProject, as in the dual stereo
            // path.
            objectFinderVisionProjectInformation = new ObjectFinderVisionProjectInformation(originalProjectName,
                                                                                            ApplicatonSample_VisionProjectName,
                                                                                            camera,
                                                                                            acquisitionToolName,
                                                                                            fiducialLocatorToolName,
                                                                                            fiducialLocatorProcessName,
                                                                                            objectFinderToolName,
                                                                                            objectFinderProcessName);
            // The project is saved under the sample name, after the information object has been
            // built from the same names.
            visionProjectClientHelper.SaveProject(ApplicatonSample_VisionProjectName);
        }

        public void GenerateObjectFinderPickAndPlace()
        {
            // Prepare must have run first; otherwise there is no object finder project information
            // to hand to the view model.
            if (objectFinderVisionProjectInformation == null)
            {
                throw new InvalidOperationException();
            }

            int robotNumber = new SelectedRobotService(jogControlManager).SelectedRobot;
            var driver = new CalvobexRobotProcessDriver(languageService, robotDescriptorContext, controllerHelper, robotNumber);
            var visualizerHelper = visualizerHelperFactory();
            var viewModel = new ObjectFinderViewModel(languageService, logService, notificationService, nameService, statementRegistry, visionEngineClientService, robotVisionCalibrationService, applicationSampleProjectFileGenerator, driver, jogControlManager, jogToManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, visualizerHelper, controllerHelper, objectFinderVisionProjectInformation, robotNumber);
            var view = new ObjectFinderView(notificationService);
            view.DataContext = viewModel;

            var window = new Window
            {
                Content = view,
                Height = 650,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_ObjectFinderView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            // Starts as true, so closing the window without the view model's Close callback counts
            // as a cancel and leads to a restore.
            var wasCanceled = true;
            viewModel.Close = (accept) =>
            {
                wasCanceled = !accept;
                window.Close();
            };
            window.ShowDialog();
            viewModel.Dispose();

            if (wasCanceled)
            {
                // The names are copied into locals before dispatching, as in the dual stereo path.
                var projectToDelete = objectFinderVisionProjectInformation.ProjectName;
                var projectToRestore = objectFinderVisionProjectInformation.OriginalProjectName;
                Application.Current.Dispatcher.SafeInvoke(() => RestoreOriginalVisionProject(projectToDelete, projectToRestore));
            }
            else
            {
                var projectToDelete = objectFinderVisionProjectInformation.ProjectName;
                Application.Current.Dispatcher.SafeInvoke(() => DeleteVisionProject(projectToDelete));
            }
        }

        private void RestoreOriginalVisionProject(string projectToDelete, string projectToRestore)
        {
            // A null or empty name skips the delete, so no delete is requested for a blank project
            // name.
            if (!string.IsNullOrEmpty(projectToDelete))
            {
                visionProjectClientHelper.DeleteProject(projectToDelete);
            }
            // With ignoreCase set to true, string.Compare returns 0 on a case-insensitive match.
            // An original project named "@APP_SAMPLE" is therefore not reloaded, because a project
            // of that name was deleted both at the start of Prepare and just above.
            if (!string.IsNullOrEmpty(projectToRestore) && 0 != string.Compare(projectToRestore, ApplicatonSample_VisionProjectName, true))
            {
                visionProjectClientHelper.LoadProject(projectToRestore);
            }
        }

        private void DeleteVisionProject(string projectToDelete)
        {
            // As in RestoreOriginalVisionProject, a null or empty name results in no delete call.
            if (!string.IsNullOrEmpty(projectToDelete))
            {
                visionProjectClientHelper.DeleteProject(projectToDelete);
            }
        }
    }
}
