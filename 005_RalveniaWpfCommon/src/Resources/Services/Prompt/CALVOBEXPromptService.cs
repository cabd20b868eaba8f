using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Processes.Robot.AutoStart;
using Ralvenia.Common.Communication.Processes.Robot.FrameTeach;
using Ralvenia.Common.Communication.Processes.Robot.PalletTeach;
using Ralvenia.Common.Communication.Processes.Robot.ToolTeach;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Breakpoints;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Conditionals;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Configure;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Outputs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Selection;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.AutoStart;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.SafetyZones;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.ToolTeach;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Project;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Scan;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Selection;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.TCS;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Breakpoints;
using Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs.Edit;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Conditionals;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Configure;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Outputs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences.Selection;
using Ralvenia.Wpf.Common.CALVOBEX.Views.IO;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.AutoStart;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.FrameTeach;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.PalletTeach;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.SafetyZones;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Processes.ToolTeach;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Project;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Scan;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Selection;
using Ralvenia.Wpf.Common.CALVOBEX.Views.TCS;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Watch;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Drivers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Provides user prompting services for the CALVOBEX system.
    /// </summary>
    public class CALVOBEXPromptService : PromptService, IGDSPromptService
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGplNameService gplNameService;
        private readonly INotificationService notificationService;
        private readonly ISettingsService settingsService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IKinematicService kinematicService;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly IGplFormatter gplFormatter;
        private readonly ControllerHelper controllerHelper;
        private readonly GplDiscoveryManager gplDiscoveryManager;
        private readonly ProjectManager projectManager;
        private readonly JogToManager jogToManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly DataLogManager dataLogManager;
        private readonly IProjectManagerCompilationHelper projectManagerCompilationHelper;
        private readonly Func<VisualDisplay, RobotVisualizerHelper> visualizerHelperFactory;
        private readonly IOControlManager iOControlManager;
        private readonly IModuleResourceFileHelper moduleResourceFileHelper;
        private readonly GplProgramFileManager gplProgramFileManager;

        public CALVOBEXPromptService(ILanguageService languageService, ILogService logService, IGplNameService gplNameService,
                             INotificationService notificationService, ISettingsService settingsService, IProjectCompilationHelper projectCompilationHelper,
                             IVisionEngineClientService visionEngineClientService, IStatementRegistry statementRegistry, IKinematicService kinematicService,
                             IRobotDescriptorContext robotDescriptorContext, ISelectedRobotService selectedRobotService,
                             IGplFormatter gplFormatter, ControllerHelper controllerHelper, GplDiscoveryManager gplDiscoveryManager,
                             ProjectManager projectManager, JogToManager jogToManager, GpoDataManager gpoDataManager,
                             DataLogManager dataLogManager, IProjectManagerCompilationHelper projectManagerCompilationHelper,
                             Func<VisualDisplay, RobotVisualizerHelper> visualizerHelperFactory, IOControlManager iOControlManager,
                             IModuleResourceFileHelper moduleResourceFileHelper, GplProgramFileManager gplProgramFileManager)
            : base(languageService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.gplNameService = gplNameService;
            this.notificationService = notificationService;
            this.settingsService = settingsService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.visionEngineClientService = visionEngineClientService;
            this.statementRegistry = statementRegistry;
            this.kinematicService = kinematicService;
            this.robotDescriptorContext = robotDescriptorContext;
            this.selectedRobotService = selectedRobotService;
            this.gplFormatter = gplFormatter;
            this.controllerHelper = controllerHelper;
            this.gplDiscoveryManager = gplDiscoveryManager;
            this.projectManager = projectManager;
            this.jogToManager = jogToManager;
            this.gpoDataManager = gpoDataManager;
            this.dataLogManager = dataLogManager;
            this.projectManagerCompilationHelper = projectManagerCompilationHelper;
            this.visualizerHelperFactory = visualizerHelperFactory;
            this.iOControlManager = iOControlManager;
            this.moduleResourceFileHelper = moduleResourceFileHelper;
            this.gplProgramFileManager = gplProgramFileManager;
        }
        /// <summary>
        /// Confirm deletion of a project
        /// </summary>
        /// <param name="project">Project to delete</param>
        /// <returns>True when deletion is desired</returns>
        public bool ConfirmProjectDelete(GplProject project)
        {
            // The source enum is translated for display, and the format puts the project name
            // first and the source second.
            string sourceName = this.languageService.GetLanguageText(project.Source);
            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_DeleteProjectConfirm_Message"), project.Name, sourceName);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm clearing all memory projects
        /// </summary>
        /// <returns>True when clear is desired</returns>
        public bool ConfirmClearMemoryProjects()
        {
            // The title and the message are both passed as resource keys here, not as preformatted
            // text.
            return this.AskOkayCancelConfirmation("Confirm_Title", "CALVOBEX_GplProject_ConfirmClearMemoryProjects_Message", MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm discard of unsaved project changes
        /// </summary>
        /// <param name="project">Project to discard</param>
        /// <returns>True when discard is desired</returns>
        public bool ConfirmProjectDiscard(GplProject project)
        {
            string sourceName = this.languageService.GetLanguageText(project.Source);
            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_DiscardConfirm_Message"), project.Name, sourceName);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm project file deletion
        /// </summary>
        /// <param name="project">Owner project</param>
        /// <param name="file">File to delete</param>
        /// <returns>True when deletion is desired</returns>
        public bool ConfirmProjectFileDelete(GplProject project, GplFile file)
        {
            string sourceName = this.languageService.GetLanguageText(project.Source);
            // Format arguments are {0} file, {1} project and {2} translated source name.
            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_DeleteFileConfirm_Message"), file.Name, project.Name, sourceName);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the export of a project
        /// </summary>
        /// <param name="project">Project to export</param>
        /// <returns>True when export is desired</returns>
        public bool ConfirmProjectExport(GplProject project)
        {
            string sourceName = this.languageService.GetLanguageText(project.Source);
            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_ExportConfirm_Message"), project.Name, sourceName);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm project file copy
        /// </summary>
        /// <param name="project">Project to copy</param>
        /// <returns>True when copy is desired</returns>
        public bool ConfirmProjectCopy(GplProject project)
        {
            // Both branches assign this, so the empty initial value is never shown.
            string sourceName = string.Empty;
            // Repository projects show the repository alias in the message. Every other source
            // shows its translated ProjectSource text.
            if (project.Source == ProjectSource.Local)
            {
                sourceName = project.Repository.Alias;
            }
            else
            {
                sourceName = this.languageService.GetLanguageText(project.Source);
            }

            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_CopyProjectConfirm_Message"), project.Name, sourceName);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm variable delete
        /// </summary>
        /// <param name="project">Selected project</param>
        /// <param name="variableName">Variable name</param>
        /// <param name="isArray">Variable is an array</param>
        /// <param name="count">Array size</param>
        /// <returns>True when delete is desired</returns>
        public bool ConfirmVariableDelete(GplProject project, string variableName, bool isArray, int count)
        {
            string message = string.Empty;
            if (isArray)
            {
                // Format arguments are {0} variable, {1} project and {2} array count.
                message = string.Format(this.Translate("CALVOBEX_GplProject_DeleteVariableArrayConfirm_Message"), variableName, project.Name, count);
            }
            else
            {
                message = string.Format(this.Translate("CALVOBEX_GplProject_DeleteVariableNonArrayConfirm_Message"), variableName, project.Name);
            }

            // Same OK/Cancel outcome as AskOkayCancelConfirmation. Only MessageBoxResult.OK counts
            // as consent, so closing the box answers no.
            return this.ShowMessage("Confirm_Title", message, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }
        /// <summary>
        /// Confirm multi-variable delete
        /// </summary>
        /// <param name="project">Selected project</param>
        /// <returns>True when destruction is granted</returns>
        public bool ConfirmMultiVariableDelete(GplProject project)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplProject_DeleteVariableNonArrayCollectionConfirm_Message"), project.Name);

            return this.ShowMessage("Confirm_Title", message, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }
        /// <summary>
        /// Confirm project has to be saved
        /// </summary>
        /// <param name="project">Project to save</param>
        /// <returns>True when save is desired</returns>
        public bool ConfirmProjectSaveForOperation(GplProject project)
        {
            string message = string.Format(this.languageService.GetLanguageText("CALVOBEX_GplProject_SaveProjectForOperationConfirm_Message"), project.Name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        public bool ConfirmExitWithUnsavedProjects(bool isGplUnsaved, bool isVisionUnsaved)
        {
            string message;
            // Both flags set picks the combined message. The final else also runs when neither
            // flag is set, which shows the vision-only text.
            if (isGplUnsaved && isVisionUnsaved)
            {
                message = this.languageService.GetLanguageText("CALVOBEX_GplAndVisionProject_ConfirmExitUnsavedProjects_Message");
            }
            else if (isGplUnsaved)
            {
                message = this.languageService.GetLanguageText("CALVOBEX_GplProject_ConfirmExitUnsavedProjects_Message");
            }
            else
            {
                message = this.languageService.GetLanguageText("CALVOBEX_VisionProject_ConfirmExitUnsavedProjects_Message");
            }
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Confirm unlink of project repository
        /// </summary>
        /// <param name="projectRepository">Repository to unlink</param>
        /// <returns>True when unlink is desired</returns>
        public bool ConfirmRepositoryUnlink(ProjectRepository projectRepository)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplRepository_ConfirmRemove_Message"), projectRepository.Location);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm removal of a state node
        /// </summary>
        /// <param name="state">State node selected</param>
        /// <returns>True when confirm the removal of the state</returns>
        public bool ConfirmStateDelete(ISequenceState state)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplSequenceState_ConfirmRemove_Message"), state.Name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm removal of a user transition
        /// </summary>
        /// <param name="state">State node containing the transition</param>
        /// <returns>True when confirm the removal of the user transition</returns>
        public bool ConfirmUserTransitionDelete(ISequenceState state, IStateTransition transition)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplStateTransition_ConfirmRemove_Message"), state.Name, transition.Name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm setting the state as the initial state
        /// </summary>
        /// <param name="state">State node selected</param>
        /// <returns>True when confirm the Initial state setting</returns>
        public bool ConfirmSetInitialState(ISequenceState state)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplState_ConfirmInitialState_Message"), state.Name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm adding resources to the project
        /// </summary>
        /// <param name="project">Project to update</param>
        /// <returns>True when agreed to add resources to the project</returns>
        public bool ConfirmAddProjectResources(GplProject project)
        {
            string message = string.Format(this.Translate("CALVOBEX_AddProjectResources_ConfirmRemove_Message"), project.Name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the setting of a tool
        /// </summary>
        /// <returns>True when setting is desired</returns>
        public bool ConfirmSetTool()
        {
            string message = this.Translate("CALVOBEX_SetTool_Confirm_Message");
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the resetting of a tool
        /// </summary>
        /// <returns>True when reset is desired</returns>
        public bool ConfirmResetTool()
        {
            string message = this.Translate("CALVOBEX_ResetTool_Confirm_Message");
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the updating of the Vision Engine IP address
        /// </summary>
        /// <param name="fromAddress">The original IPv4 address</param>
        /// <param name="toAddress">The new IPv4 address</param>
        /// <returns>True when agreed to change the Vision Engine IP address</returns>
        public bool ConfirmUpdateVisionServerAddress(string fromAddress, string toAddress)
        {
            string message = string.Format(this.Translate("CALVOBEX_UpdateVisionServerIPAddress_Confirm_Message"), fromAddress, toAddress);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the deletion of a TCS macro.
        /// </summary>
        /// <param name="name">The name of the macro.</param>
        /// <returns>True when deletion is desired</returns>
        public bool ConfirmDeleteTCSMacro(string name)
        {
            string message = string.Format(this.Translate("CALVOBEX_DeleteTCSMacro_Confirm_Message"), name);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the deletion of a TCS command.
        /// </summary>
        /// <param name="name">The name of the command.</param>
        /// <returns>True when deletion is desired</returns>
        public bool ConfirmDeleteTCSCommand(string name)
        {
            string message = string.Format(this.Translate("CALVOBEX_DeleteTCSCommand_Confirm_Message"), name);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the running of the project with a sequence with errors
        /// </summary>
        /// <param name="project">The project to run</param>
        /// <param name="sequenceName">The name of the owning sequence</param>
        /// <returns>True when desire to run</returns>
        public bool ConfirmRunProjectWithSequenceInError(GplProject project, string sequenceName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmRunProjectWithSequenceErrors_Message"), project.Name, sequenceName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the running of the project with an out-of-sync sequence
        /// </summary>
        /// <param name="project">The project to run</param>
        /// <param name="sequenceName">The name of the owning sequence</param>
        /// <returns>True when desire to run</returns>
        public bool ConfirmRunProjectWithOutOfSyncSequence(GplProject project, string sequenceName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmRunProjectWithOutOfSyncSequence_Message"), project.Name, sequenceName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the running of the project with a sequence with missing resources
        /// </summary>
        /// <param name="project">The project to run</param>
        /// <param name="sequenceName">The name of the owning sequence</param>
        /// <returns>True when desire to run</returns>
        public bool ConfirmRunProjectWithMissingSequenceResources(GplProject project, string sequenceName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmRunProjectWithMissingSequenceResources_Message"), project.Name, sequenceName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the running of the project with a sequence that is missing the gpl file
        /// </summary>
        /// <param name="project">The project to run</param>
        /// <param name="sequenceName">The name of the owning sequence</param>
        /// <returns>True when desire to run</returns>
        public bool ConfirmRunProjectWithMissingSequenceGplFile(GplProject project, string sequenceName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmRunProjectWithMissingSequenceGplFile_Message"), project.Name, sequenceName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm overwrite project file
        /// </summary>
        /// <param name="project">The project to save</param>
        /// <param name="fileName">The file name where the save is desired</param>
        /// <returns>True when save is desired</returns>
        public bool ConfirmOverwriteProjectFile(GplProject project, string fileName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmOverwriteProjectFile_Message"), project.Name, fileName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm overwrite of file
        /// </summary>
        /// <param name="fileName">The file name where the save is desired</param>
        /// <returns>True when save is desired</returns>
        public bool ConfirmOverwriteFile(string fileName)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmOverwriteFile_Message"), fileName);
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm the removal from disk of a data log configuration
        /// </summary>
        /// <param name="name">The name of the configuration removed</param>
        /// <returns>True when is desired to destroy the data log configuration</returns>
        public bool ConfirmDeleteLogConfiguration(string name)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmDeleteLogConfiguration_Message"), name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm to overwrite a log configuration
        /// </summary>
        /// <param name="name">The name of the configuration removed</param>
        /// <returns>True when the overwrite is desired</returns>
        public bool ConfirmOverwriteLogConfiguration(string name)
        {
            string message = string.Format(this.Translate("CALVOBEX_ConfirmOverwriteLogConfiguration_Message"), name);

            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Confirm to clear a visual scene
        /// </summary>
        /// <param name="sceneName">Name of the visual scene</param>
        /// <param name="projectData">True to clear project data</param>
        /// <param name="resources">True to clear resources</param>
        /// <returns>True when to clear is desired</returns>
        public bool ConfirmClearVisualScene(string sceneName, bool projectData, bool resources)
        {
            string message;
            // Both flags set picks the "all" text. The final else also covers the case where
            // neither flag is set.
            if (projectData && resources)
            {
                message = string.Format(this.Translate("CALVOBEX_ConfirmClearVisualScene_All_Message"), sceneName);
            }
            else if (projectData)
            {
                message = string.Format(this.Translate("CALVOBEX_ConfirmClearVisualScene_ProjectData_Message"), sceneName);
            }
            else
            {
                message = string.Format(this.Translate("CALVOBEX_ConfirmClearVisualScene_Resources_Message"), sceneName);
            }
            return this.AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }
        /// <summary>
        /// Notify that the variable already exists
        /// </summary>
        /// <param name="project">Selected project</param>
        /// <param name="variableName">Variable name</param>
        public void NotifyVariableExists(GplProject project, string variableName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplProject_VariableAlredyExists_Message"), variableName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify that the file name already exists
        /// </summary>
        /// <param name="project">Selected project</param>
        /// <param name="fileName">File name</param>
        public void NotifyFileExists(GplProject project, string fileName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplProject_FileAlredyExists_Message"), fileName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify that the project is being run
        /// </summary>
        /// <param name="projectName">Project name</param>
        public void NotifyProjectRunning(string projectName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplProject_ProjectRunning_Message"), projectName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify that we cant copy a project that has unsaved changes
        /// </summary>
        /// <param name="projectName">Project name</param>
        public void NotifyCannotCopyProjectNotSaved(string projectName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplProject_CannotCopy_ProjectNotSaved_Message"), projectName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify that there is a duplicate state name
        /// </summary>
        /// <param name="stateName">Duplicate state name</param>
        public void NotifyDuplicateStateName(string stateName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplSequenceState_DuplicateState_Message"), stateName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify a sequence file is missing
        /// </summary>
        /// <param name="gplFileName">The gpl file with the missing reference</param>
        public void NotifyMissingSequenceGplFile(string gplFileName)
        {
            string message = string.Format(this.Translate("CALVOBEX_GplSequence_MissingGplFile_Message"), gplFileName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        /// <summary>
        /// Notify safety zones were updated in the controller
        /// </summary>
        public void NotifySafetyZonesUpdated()
        {
            this.ShowMessage("Success_Caption", "CALVOBEX_SafetyZones_RebootController_Message", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Notify auto-start settings were updated in the controller
        /// </summary>
        public void NotifyAutoStartUpdated()
        {
            this.ShowMessage("Success_Caption", "CALVOBEX_AutoStart_Updated_Message", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Notify file protection completed
        /// </summary>
        /// <param name="unprotectedFileName">Name of the unprotected file</param>
        /// <param name="protectedFileName">Name of the output protected file</param>
        public void NotifyFileProtected(string unprotectedFileName, string protectedFileName)
        {
            // Here the order is {0} unprotected and {1} protected, matching the parameters.
            string message = string.Format(this.Translate("CALVOBEX_Protection_Completed_Message"), unprotectedFileName, protectedFileName);
            this.ShowMessage("Success_Caption", message, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Notify file protection completed
        /// </summary>
        /// <param name="unprotectedFileName">Name of the unprotected file</param>
        /// <param name="protectedFileName">Name of the output protected file</param>
        public void NotifyFileUnProtected(string unprotectedFileName, string protectedFileName)
        {
            // The message takes the protected name as {0} and the unprotected name as {1}, the
            // reverse of the parameter order.
            string message = string.Format(this.Translate("CALVOBEX_Unprotection_Completed_Message"), protectedFileName, unprotectedFileName);
            this.ShowMessage("Success_Caption", message, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Notify that statements have errors
        /// </summary>
        public void NotifyStatementErrors()
        {
            this.ShowMessage("ErrorDetected_Caption", "CALVOBEX_StatementErrorsDetected_Message", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Notify missing object file for project
        /// </summary>
        /// <param name="projectName"></param>
        public void NotifyMissingObjectFile(string projectName)
        {
            string message = string.Format(this.Translate("CALVOBEX_MissingObjectFile_Message"), projectName);
            this.ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Ask the name and repository for a new GPL project
        /// </summary>
        /// <param name="allowControllerProjects">True to allow controller sourced projects to be created</param>
        /// <param name="defaultName">Supply a default name for the selection.  Supply null to skip.</param>
        /// <param name="defaultRepository">Supply a default repository for the selection.  Supply null to skip.</param>
        /// <param name="name">Name supplied</param>
        /// <param name="repository">Repository supplied</param>
        /// <param name="projectType">The project type selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCreateProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository,
                                        out string name, out ProjectRepository repository, out DefaultProjectType projectType)
        {
            return this.ShowProjectUI("CALVOBEX_NewProjectView_Title", allowControllerProjects, allowProjectTypeSelection, defaultName, defaultRepository, out name, out repository, out projectType);
        }
        /// <summary>
        /// Ask the name and repository for a copy of a GPL project
        /// </summary>
        /// <param name="allowControllerProjects">True to allow controller sourced projects to be created</param>
        /// <param name="defaultName">Supply a default name for the selection.  Supply null to skip.</param>
        /// <param name="defaultRepository">Supply a default repository for the selection.  Supply null to skip.</param>
        /// <param name="name">Name supplied</param>
        /// <param name="repository">Repository supplied</param>
        /// <param name="projectType">The project type selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCopyProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository,
                                        out string name, out ProjectRepository repository, out DefaultProjectType projectType)
        {
            return this.ShowProjectUI("CALVOBEX_NewProjectView_Copy_Title", allowControllerProjects, allowProjectTypeSelection, defaultName, defaultRepository, out name, out repository, out projectType);
        }
        /// <summary>
        /// Ask the name and repository for the import of a GPL project
        /// </summary>
        /// <param name="allowControllerProjects">True to allow controller sourced projects to be created</param>
        /// <param name="defaultName">Supply a default name for the selection.  Supply null to skip.</param>
        /// <param name="defaultRepository">Supply a default repository for the selection.  Supply null to skip.</param>
        /// <param name="name">Name supplied</param>
        /// <param name="repository">Repository supplied</param>
        /// <param name="projectType">The project type selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowImportProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository,
                                        out string name, out ProjectRepository repository, out DefaultProjectType projectType)
        {
            return this.ShowProjectUI("CALVOBEX_NewProjectView_Import_Title", allowControllerProjects, allowProjectTypeSelection, defaultName, defaultRepository, out name, out repository, out projectType);
        }
        /// <summary>
        /// Generic project selection UI for creating a new project
        /// </summary>
        /// <param name="titleKey">The title for the window</param>
        /// <param name="allowControllerProjects">True to allow controller sourced projects to be created</param>
        /// <param name="defaultName">Supply a default name for the selection.  Supply null to skip.</param>
        /// <param name="defaultRepository">Supply a default repository for the selection.  Supply null to skip.</param>
        /// <param name="name">The name of the new project</param>
        /// <param name="repository">The project repository of the new project</param>
        /// <param name="projectType">The project type selected</param>
        /// <returns>True when a selection was made</returns>
        private bool ShowProjectUI(string titleKey, bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository,
                                        out string name, out ProjectRepository repository, out DefaultProjectType projectType)
        {
            NewProjectViewModel viewModel = new NewProjectViewModel(this.languageService, this.logService, this.gplNameService, this.projectManager,
                                                                    allowControllerProjects, allowProjectTypeSelection);
            // A null or empty default keeps whatever initial name the view model supplies.
            if (!string.IsNullOrEmpty(defaultName))
            {
                viewModel.NewName = defaultName;
            }
            // Assigned even when null, so the view model's own default repository is replaced by
            // "no repository".
            viewModel.SelectedRepository = defaultRepository;

            NewProjectView control = new NewProjectView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 300,
                Width = 250,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.Translate(titleKey),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;
            ProjectRepository selectedRepository = null;
            DefaultProjectType selectedProjectType = DefaultProjectType.GplProject;
            // Runs when the view accepts or cancels. Values are copied into locals here because
            // the view model is disposed once ShowDialog returns. Closing from the title bar skips
            // this callback, so selectionMade stays false and the call counts as a cancel.
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // Trim removes surrounding whitespace typed into the name box. It throws if
                    // NewName is null at accept time.
                    selectedName = viewModel.NewName.Trim();
                    selectedRepository = viewModel.SelectedRepository;
                    selectedProjectType = viewModel.ProjectType;
                }
                window.Close();
            };
            // Blocks until window.Close() runs inside the SelectionMode callback. The out values
            // below are assigned only after that.
            window.ShowDialog();

            // Disposed only after ShowDialog returns, so the view model stays alive while its view
            // is bound to it.
            viewModel.Dispose();

            name = selectedName;
            repository = selectedRepository;
            projectType = selectedProjectType;

            return selectionMade;
        }
        /// <summary>
        /// Ask the properties of a project
        /// </summary>
        /// <param name="project">Project to edit properties for</param>
        /// <returns>True when edited</returns>
        public bool ShowEditProjectPropertiesUI(GplProject project)
        {
            // Lists the other project names so the properties dialog can reject a duplicate. The
            // match against this project's own name ignores case, and Distinct drops names
            // repeated across sources.
            string[] projectNames = this.projectManager.Projects.Where(p => string.Compare(p.Name, project.Name, true) != 0).Select(p => p.Name).Distinct().ToArray();

            // Public subroutines of this project are the candidate entry points offered in the
            // dialog.
            string[] entryPointSubroutines = this.projectCompilationHelper.FindPublicSubroutines(project);

            ProjectPropertiesViewModel viewModel = new ProjectPropertiesViewModel(this.languageService, this.logService, this, project, projectNames, entryPointSubroutines);

            ProjectPropertiesView control = new ProjectPropertiesView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 300,
                Width = 500,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_ProjectPropertiesView_Title"),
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
        /// <summary>
        /// Ask the target and library used when copying a project
        /// </summary>
        /// <param name="allowControllerProjects">True to allow controller sourced projects to be created</param>
        /// <param name="projectName">Supply a default name for the selection.  Supply null to skip.</param>
        /// <param name="defaultRepository">Supply a default repository for the selection.  Supply null to skip.</param>
        /// <param name="repository">Repository supplied</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowSelectSourceUI(bool allowControllerProjects, string projectName, ProjectRepository defaultRepository, out ProjectRepository repository)
        {
            NewProjectViewModel viewModel = new NewProjectViewModel(this.languageService, this.logService, this.gplNameService, this.projectManager, allowControllerProjects, false);
            // Only the repository is chosen here. The name is shown but is fixed.
            viewModel.CanEditName = false;
            viewModel.NewName = projectName;
            viewModel.SelectedRepository = defaultRepository;

            NewProjectView control = new NewProjectView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 300,
                Width = 200,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewProjectView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;
            ProjectRepository selectedRepository = null;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                    selectedRepository = viewModel.SelectedRepository;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            repository = selectedRepository;

            return selectionMade;
        }
        /// <summary>
        /// Ask the type and name for a new object
        /// </summary>
        /// <param name="fileName">File name supplied</param>
        /// <param name="allowScenes">True to allow scene files</param>
        /// <param name="kind">File type selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCreateNewObjectUI(out string fileName, bool allowScenes, out GplFileType kind)
        {
            NewProjectObjectViewModel viewModel = new NewProjectObjectViewModel(this.languageService, this.logService, this.gplNameService, true, allowScenes);
            // New objects start with the sequence type preselected. The user may change it because
            // CanChangeFileType is true.
            viewModel.SelectedFileType = GplFileType.Sequence;
            viewModel.CanChangeFileType = true;

            NewProjectObjectView control = new NewProjectObjectView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 250,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewProjectObjectView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;
            GplFileType selectedType = GplFileType.Code;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // FullFileName is taken from the view model instead of NewName, so it holds
                    // the name as the view model builds it.
                    selectedName = viewModel.FullFileName;
                    selectedType = viewModel.SelectedFileType;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            fileName = selectedName;
            kind = selectedType;

            return selectionMade;
        }
        /// <summary>
        /// Ask the owner for a new object name to use
        /// </summary>
        /// <param name="fileName">Supply the original file name here. Returns the selected file name if OK.</param>s
        /// <param name="kind">File type of file being renames</param>
        /// <param name="newName">Supply the new name here. Returns the new name if OK.</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowRenameObjectUI(string fileName, GplFileType kind, out string newName)
        {
            NewProjectObjectViewModel viewModel = new NewProjectObjectViewModel(this.languageService, this.logService, this.gplNameService, true, true);
            viewModel.SelectedFileType = kind;
            // A rename keeps the file type. The dialog lets the user change only the name.
            viewModel.CanChangeFileType = false;
            // The name and the extension are edited separately. For example "Main.gpl" gives the
            // name "Main" and the extension "gpl" without the dot.
            viewModel.NewName = Path.GetFileNameWithoutExtension(fileName);
            viewModel.NewExtension = Path.GetExtension(fileName).TrimStart('.');

            NewProjectObjectView control = new NewProjectObjectView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 250,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewProjectObjectView_RenameFile_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.FullFileName;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            newName = selectedName;

            return selectionMade;
        }
        /// <summary>
        /// Ask the variable name
        /// </summary>
        /// <param name="allowArray">True to allow array selection</param>
        /// <param name="forceArray">True to force array selection</param>
        /// <param name="variableName">Supply the default name to this parameter, returns the given name</param>
        /// <param name="isArray">Returns true when the variable is an array</param>
        /// <param name="depth">Returns the array depth</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCreateNewVariableUI(bool allowArray, bool forceArray, ref string variableName, out bool isArray, out int depth)
        {
            NewVariableViewModel viewModel = new NewVariableViewModel(this.languageService, this.logService, this.gplNameService);
            viewModel.CanCreateArray = allowArray;
            // Forcing an array locks the checkbox and switches it on.
            viewModel.CanChangeIsArray = !forceArray;
            if (forceArray)
            {
                viewModel.IsArray = true;
            }
            viewModel.NewName = variableName;

            NewVariableView control = new NewVariableView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = allowArray ? 150 : 125,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewVariableView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = string.Empty;
            // On cancel this default reaches the caller, so isArray comes back true with depth 0
            // and an empty name.
            bool selectedIsArray = true;
            int selectedDepth = 0;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedName = viewModel.NewName.Trim();
                    selectedIsArray = viewModel.IsArray;
                    selectedDepth = viewModel.Depth;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            // variableName is passed by ref and is overwritten with an empty string when the
            // dialog is cancelled.
            variableName = selectedName;
            isArray = selectedIsArray;
            depth = selectedDepth;

            return selectionMade;
        }

        public bool ShowRenameSymbolUI(string symbolName, out string newSymbolName)
        {
            newSymbolName = string.Empty;

            //Create the view model
            RenameSymbolViewModel viewModel = new RenameSymbolViewModel(this.languageService, this.logService, this.gplNameService, false);
            viewModel.OriginalName = symbolName;

            //Create the view
            RenameSymbolView control = new RenameSymbolView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 190,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_RenameSymbolView_Title"),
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

            newSymbolName = selectedName;

            return selectionMade;
        }
        /// <summary>
        /// Ask the new project name
        /// </summary>
        /// <param name="projectName">The current project name</param>
        /// <param name="newProjectName">Supply null. Returns the new project name</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowRenameProjectUI(string projectName, out string newProjectName)
        {
            // Set first so every path returns an empty name unless the dialog is accepted.
            newProjectName = string.Empty;

            //Create the view model
            RenameSymbolViewModel viewModel = new RenameSymbolViewModel(this.languageService, this.logService, this.gplNameService, true);
            viewModel.OriginalName = projectName;

            //Create the view
            RenameSymbolView control = new RenameSymbolView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 190,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_RenameProjectView_Title"),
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

            newProjectName = selectedName;

            return selectionMade;
        }
        /// <summary>
        /// Ask the library name
        /// </summary>
        /// <param name="availableLibraryProjects">Projects available for use as a library.</param>
        /// <param name="libraryName">returns the library name</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowNewProjectLibraryUI(string[] availableLibraryProjects, out string libraryName)
        {
            // Cancel returns an empty library name.
            libraryName = string.Empty;

            NewProjectLibraryViewModel viewModel = new NewProjectLibraryViewModel(this.languageService, this.logService, this.gplNameService, availableLibraryProjects);

            NewProjectLibraryView control = new NewProjectLibraryView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 130,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewProjectLibraryView_Title"),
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

            libraryName = selectedName;

            return selectionMade;
        }
        /// <summary>
        /// Ask the new password and description from the user
        /// </summary>
        /// <param name="fileName">Name of the file to protect</param>
        /// <param name="password">The new password to use</param>
        /// <param name="description">The new description to use (holder reference text)</param>
        /// <returns>True when accepted</returns>
        public bool ShowProtectionUI(string fileName, out string password, out string description)
        {
            password = string.Empty;
            description = string.Empty;

            //Create the view model
            ProtectionViewModel viewModel = new ProtectionViewModel(this.languageService, this.logService, fileName);
            viewModel.CanEditDescription = true;

            //Create the view
            ProtectionView control = new ProtectionView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 225,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_ProtectionView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedPassword = string.Empty;
            string selectedDescription = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // Surrounding whitespace is trimmed from the password before it is returned.
                    selectedPassword = viewModel.Password.Trim();
                    selectedDescription = viewModel.Description.Trim();
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            // Outputs stay empty strings unless the dialog is accepted.
            if (selectionMade)
            {
                password = selectedPassword;
                description = selectedDescription;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask the password to remove from a protected file
        /// </summary>
        /// <param name="fileName">File name to unprotected</param>
        /// <param name="description">Description assigned to the protection</param>
        /// <param name="password">The password to use</param>
        /// <returns>True when accepted</returns>
        public bool ShowUnprotectionUI(string fileName, string description, out string password)
        {
            password = string.Empty;

            //Create the view model
            ProtectionViewModel viewModel = new ProtectionViewModel(this.languageService, this.logService, fileName);
            viewModel.Description = description;
            // For unprotecting, the stored description is shown read-only and only the password is
            // asked for.
            viewModel.CanEditDescription = false;

            //Create the view
            ProtectionView control = new ProtectionView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 225,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_UnprotectionView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedPassword = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedPassword = viewModel.Password.Trim();
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                password = selectedPassword;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask for the breakpoint mode and any custom error codes
        /// </summary>
        /// <param name="mode">The current Execution Mode setting</param>
        /// <param name="customErrorCodes">The current custom error code collection</param>
        /// <returns></returns>
        public bool ShowBreakpointModeUI(BreakpointExecutionMode mode, int[] customErrorCodes,
                                            out BreakpointExecutionMode selectedMode, out int[] selectedErrorCodes)
        {
            selectedMode = BreakpointExecutionMode.Standard;
            // On cancel the caller gets Standard and an eight-element array of zeros. On accept it
            // gets the dialog's codes at whatever length they have.
            selectedErrorCodes = new int[8];

            BreakpointModeViewModel viewModel = new BreakpointModeViewModel(this.languageService, this.logService, mode, customErrorCodes);

            BreakpointModeView control = new BreakpointModeView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 210,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_BreakpointModeView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            BreakpointExecutionMode newMode = BreakpointExecutionMode.Standard;
            // Stays empty unless the dialog is accepted. On cancel it is not copied out.
            int[] newCodes = new int[0];
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    newMode = viewModel.ExecutionMode;
                    // Copies the codes so later edits in the view model do not reach the caller's
                    // array.
                    newCodes = viewModel.BreakpointErrorCodes.ToArray();
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            // Outputs are replaced only on accept, so cancel keeps the defaults set at the top.
            if (selectionMade)
            {
                selectedMode = newMode;
                selectedErrorCodes = newCodes;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask to select a controller from the planet scan
        /// </summary>
        /// <param name="allowConnection">True allow the window to contain a connection option</param>
        /// <param name="ipAddress"></param>
        /// <returns>True when a selection was made</returns>
        public bool ShowScanControllersUI(bool allowConnection, out string ipAddress)
        {
            // Empty unless the user chose to connect.
            ipAddress = string.Empty;

            //Setup the view model
            ScanControllersViewModel viewModel = new ScanControllersViewModel(this.languageService, this.logService, this.notificationService,
                                                                                this.gplDiscoveryManager, allowConnection);

            //Setup the view
            ScanControllersView control = new ScanControllersView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 400,
                Width = 600,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ScanControllersView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool connectSelected = false;
            string addressSelected = string.Empty;
            // The flag means "connect" here, not a general accept.
            viewModel.PerformDone = (connect) =>
            {
                connectSelected = connect;
                if (connect)
                {
                    // With no controller selected this yields null, so a "connect" result can
                    // still return a null address.
                    addressSelected = viewModel.SelectedController?.IPAddress;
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
        /// <summary>
        /// Ask for the Project Repository to use
        /// </summary>
        /// <param name="alias">The alias typed in</param>
        /// <param name="location">the location typed in</param>
        /// <returns>true when a selection was made</returns>
        public bool ShowSelectProjectRepositoryUI(out string alias, out string location)
        {
            // Both outputs stay empty unless the dialog is accepted.
            alias = string.Empty;
            location = string.Empty;

            //Setup the view model
            LinkRepositoryViewModel viewModel = new LinkRepositoryViewModel(this.languageService, this.logService, this);

            //Setup the view
            LinkRepositoryView control = new LinkRepositoryView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 175,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_LinkRepositoryView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string newAlias = string.Empty;
            string newLocation = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    newAlias = viewModel.Alias;
                    newLocation = viewModel.Location;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                alias = newAlias;
                // Location is read from the view model again after Dispose.
                location = newLocation = viewModel.Location;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask for the name of a new sequence state.  No other state may have that name.
        /// </summary>
        /// <param name="stateName">Returned state name</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCreateStateNameUI(out string stateName)
        {
            return this.ShowCreateOrEditStateNameUI("CALVOBEX_NewSequenceStateView_Title", out stateName);
        }
        /// <summary>
        /// Ask for the name of a copied sequence state.  No other state may have that name.
        /// </summary>
        /// <param name="stateName">Returned state name</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowCopyStateNameUI(out string stateName)
        {
            return this.ShowCreateOrEditStateNameUI("CALVOBEX_CopySequenceStateView_Title", out stateName);
        }
        /// <summary>
        /// Ask for the new name of a sequence state.  No other state may have that name.
        /// </summary>
        /// <param name="stateName">Returned state name</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowEditStateNameUI(out string stateName)
        {
            return this.ShowCreateOrEditStateNameUI("CALVOBEX_RenameSequenceStateView_Title", out stateName);
        }
        /// <summary>
        /// Ask for the new name of a sequence state.  No other state may have that name.
        /// </summary>
        /// <param name="titleKey">Key for the window title</param>
        /// <param name="stateName">Returned state name</param>
        /// <returns>True when a selection was made</returns>
        private bool ShowCreateOrEditStateNameUI(string titleKey, out string stateName)
        {
            // The state name is only assigned after an accepted dialog. Uniqueness is not checked
            // in this method.
            stateName = string.Empty;

            //Setup the view model
            NewSequenceStateViewModel viewModel = new NewSequenceStateViewModel(this.languageService, this.logService, this.gplNameService);

            //Setup the view
            NewSequenceStateView control = new NewSequenceStateView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 135,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText(titleKey),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string newName = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // The state name is returned untrimmed, unlike the project and variable names.
                    newName = viewModel.NewName;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                stateName = newName;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask to select a reference value assignment for an statement instance
        /// </summary>
        /// <param name="argumentInstance">The reference argument instance</param>
        /// <param name="statementInstance">The enclosing statement instance that is using this argument</param>
        /// <param name="project">The project being used</param>
        /// <returns>true when a reference was assigned</returns>
        public bool ShowSelectReferenceUI(InputArgumentInstanceItemCore argumentInstance, StatementInstance statementInstance, GplProject project)
        {
            //Setup the view model
            SelectReferenceViewModel viewModel = new SelectReferenceViewModel(this.languageService, this.logService, this.projectCompilationHelper, this.visionEngineClientService,
                                                                                this, this.controllerHelper, this.robotDescriptorContext, this.selectedRobotService,
                                                                                this.gpoDataManager, project, statementInstance, argumentInstance);

            //Setup the view
            SelectReferenceView control = new SelectReferenceView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 300,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_SelectReferenceView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                // No value is copied out here. The assignment to the argument instance happens
                // inside the view model.
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            return selectionMade;
        }
        /// <summary>
        /// Ask to select a statement instance and output from a state
        /// </summary>
        /// <param name="stateInstances">The state instances</param>
        /// <param name="selection">The selection when OK was selected</param>
        /// <returns>True when a modification was made</returns>
        public bool ShowOutputArgumentSelectionUI(IEnumerable<StatementInstanceItem> stateInstances,
                                out StatementOutputItem selection)
        {
            // Set before the dialog so the out parameter is assigned if the view model throws.
            selection = null;

            SelectStatementOutputViewModel viewModel = new SelectStatementOutputViewModel(this.languageService, this.logService,
                                stateInstances);

            SelectStatementOutputView control = new SelectStatementOutputView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 200,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_SelectStatementOutputView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool modified = false;
            // The flag means the dialog was closed with a change, not that a value was picked.
            viewModel.Close = (wasModified) =>
            {
                modified = wasModified;
                window.Close();
            };
            window.ShowDialog();

            //Get the resulting configured item
            selection = viewModel.SelectedItem;

            viewModel.Dispose();

            return modified;
        }
        /// <summary>
        /// Ask to modify a condition
        /// </summary>
        /// <param name="state">State being modified, needed for statement item storage</param>
        /// <param name="stateInstances">The state instances</param>
        /// <param name="item">The original configured item in the configuration file</param>
        /// <param name="editedItem">The new item configured by the user</param>
        /// <returns>True when a modification was made</returns>
        public bool ShowConditionalItemUI(ISequenceState state, IEnumerable<StatementInstanceItem> stateInstances,
                                ConditionalItemBase item, out ConditionalItemBase editedItem)
        {
            //Setup the view model
            ConditionalItemViewModel viewModel = new ConditionalItemViewModel(this.languageService, this.logService, this, this.statementRegistry, state, stateInstances, item);

            ConditionalItemView control = new ConditionalItemView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 200,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_EditConditionalItem_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool modified = false;
            viewModel.Close = (wasModified) =>
            {
                modified = wasModified;
                window.Close();
            };
            window.ShowDialog();

            //Get the resulting configured item
            editedItem = viewModel.EditedItem;

            viewModel.Dispose();

            return modified;
        }
        /// <summary>
        /// Ask to configure a user transition
        /// </summary>
        /// <param name="state">The owner state of this user transition</param>
        /// <param name="availableStates">Available states</param>
        /// <param name="stateInstanceItemsLookup">Lookup to get the statement instance items</param>
        /// <param name="transition">The user transition to configure (read/write values)</param>
        /// <returns>True when a modification was made</returns>
        public bool ShowCreateOrEditUserTransition(ISequenceState state, ISequenceState[] availableStates, Func<StatementInstanceItem[]> stateInstanceItemsLookup, IUserTransition transition)
        {
            NewUserTransitionViewModel viewModel = new NewUserTransitionViewModel(this.languageService, this.logService, this, this.statementRegistry,
                                                                                    availableStates, state, stateInstanceItemsLookup);

            // The transition's current values seed the editor. The transition itself is changed
            // only after an accept.
            viewModel.NewName = transition.Name;
            viewModel.TransitionConfiguration = transition.Configuration;
            viewModel.ErrorCodes = transition.ErrorCodes;
            viewModel.Conditional = transition.Conditional;
            viewModel.SelectedState = transition.Target;

            NewUserTransitionView control = new NewUserTransitionView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 275,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewUserTransitionView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string newName = string.Empty;
            UserTransitionConfiguration configuration = UserTransitionConfiguration.Conditional;
            // Defaults used only if the dialog is accepted with a callback that skips these
            // assignments. On cancel they are not applied.
            int[] errorCodes = new int[0];
            ISequenceState targetState = null;
            ConditionalCollection updatedConditional = null;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    newName = viewModel.NewName;
                    configuration = viewModel.TransitionConfiguration;
                    errorCodes = viewModel.ErrorCodes;
                    targetState = viewModel.SelectedState;
                    updatedConditional = viewModel.Conditional;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            // All five fields are written together on accept. Cancel leaves the passed transition
            // untouched.
            if (selectionMade)
            {
                transition.Name = newName;
                transition.Configuration = configuration;
                transition.ErrorCodes = errorCodes;
                transition.Target = targetState;
                transition.Conditional = updatedConditional;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask to create a new conditional item or to edit an existing item
        /// </summary>
        /// <param name="state">State being modified, needed for statement item storage</param>
        /// <param name="stateInstanceItemsLookup">Lookup to get the statement instance items</param>
        /// <param name="conditionalCollection">The conditional to edit</param>
        /// <returns>True when a modification was made</returns>
        public bool ShowConditionalCollectionEditor(ISequenceState state, Func<StatementInstanceItem[]> stateInstanceItemsLookup, ConditionalCollection conditionalCollection)
        {
            // The view model gets the collection itself, so edits may apply to it directly. The
            // return value only reports accept or cancel.
            ConditionalEditViewModel viewModel = new ConditionalEditViewModel(this.languageService, this.logService, this, this.statementRegistry, state, stateInstanceItemsLookup, conditionalCollection);

            ConditionalEditView control = new ConditionalEditView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 400,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ConditionalEditView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            viewModel.Close = (accept) =>
            {
                selectionMade = accept;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            return selectionMade;
        }
        /// <summary>
        /// Run the three point frame teach UI
        /// </summary>
        /// <param name="visionLocationHandler">Frame handler to get visual feedback from the teach process.</param>
        /// <param name="frameLocation">Set of three points for a given frame</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowThreePointFrameUI(VisualDisplay visualDisplay, Func<GplTransform> visionLocationHandler, out GplTransform frameLocation)
        {
            // The robot number is taken once, before the dialog opens. Changing the selected robot
            // while the teach window is open does not redirect this process driver.
            int robotNumber = selectedRobotService.SelectedRobot;

            frameLocation = null;

            CalvobexJogDriver jogDriver = new CalvobexJogDriver(this.logService, this.languageService, this.robotDescriptorContext, this.controllerHelper);
            CalvobexRobotProcessDriver processDriver = new CalvobexRobotProcessDriver(this.languageService, this.robotDescriptorContext, this.controllerHelper, robotNumber);
            // Each teach dialog gets its own visualizer helper bound to the supplied display.
            RobotVisualizerHelper visualizerHelper = this.visualizerHelperFactory(visualDisplay);

            ThreePointFrameTeachViewModel viewModel = new ThreePointFrameTeachViewModel(this.languageService, this.logService, this.notificationService,
                                                                                            jogDriver, processDriver, this.controllerHelper, visionLocationHandler, visualizerHelper);

            ThreePointFrameTeachView control = new ThreePointFrameTeachView(this.notificationService);
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 600,
                Width = 700,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ThreePointFrameTeachView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            GplTransform resultTransform = null;
            // Starts true so closing the window from the title bar, without the Close callback,
            // reports a cancel.
            bool wasCanceled = true;
            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                // Read on both OK and Cancel. Only the OK path copies it to frameLocation, so
                // cancel always returns null.
                resultTransform = viewModel.Process.Settings.CalculatedLocation;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (!wasCanceled)
            {
                frameLocation = resultTransform;
            }

            return !wasCanceled;
        }
        /// <summary>
        /// Run the UI for the tool teach process
        /// </summary>
        /// <param name="calculatedTool">The resulting calculated tool</param>
        /// <returns>True when the teach is OK</returns>
        public bool ShowToolTeachUI(VisualDisplay visualDisplay, out GplTransform calculatedTool)
        {
            int robotNumber = selectedRobotService.SelectedRobot;

            calculatedTool = null;

            CalvobexJogDriver jogDriver = new CalvobexJogDriver(this.logService, this.languageService, this.robotDescriptorContext, this.controllerHelper);
            CalvobexRobotProcessDriver processDriver = new CalvobexRobotProcessDriver(this.languageService, this.robotDescriptorContext, this.controllerHelper, robotNumber);
            RobotVisualizerHelper visualizerHelper = this.visualizerHelperFactory(visualDisplay);

            ToolTeachViewModel viewModel = new ToolTeachViewModel(this.languageService, this.logService, this.notificationService,
                                                                    jogDriver, processDriver, this.controllerHelper, visualizerHelper);

            ToolTeachView control = new ToolTeachView(this.notificationService);
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 750,
                Width = 700,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ToolTeachView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool wasCanceled = true;
            GplTransform resultTransform = null;
            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                // As with the frame teach, the calculated tool is read even on cancel but returned
                // only on OK.
                resultTransform = viewModel.Process.Settings.CalculatedTool;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (!wasCanceled)
            {
                calculatedTool = resultTransform;
            }

            return !wasCanceled;
        }
        /// <summary>
        /// Run the UI for the pallet teach process
        /// </summary>
        /// <param name="projectData">All available project data for use in the teaching of the points</param>
        /// <param name="createdLocations">The set of locations that were created</param>
        /// <returns>True when the teach is OK</returns>
        public bool ShowPalletTeachUI(VisualDisplay visualDisplay, IEnumerable<GplProjectData> projectData, FrameData frameData, out IEnumerable<LocationData> createdLocations)
        {
            int robotNumber = selectedRobotService.SelectedRobot;

            // Starts as an empty list, not null, so a cancelled teach still gives an enumerable
            // with no items.
            createdLocations = new List<LocationData>();

            CalvobexJogDriver jogDriver = new CalvobexJogDriver(this.logService, this.languageService, this.robotDescriptorContext, this.controllerHelper);
            CalvobexRobotProcessDriver processDriver = new CalvobexRobotProcessDriver(this.languageService, this.robotDescriptorContext, this.controllerHelper, robotNumber);
            RobotVisualizerHelper visualizerHelper = this.visualizerHelperFactory(visualDisplay);

            // jogToManager is a shared instance. Its robot number is set before the view model is
            // built so jog-to moves target the selected robot.
            this.jogToManager.RobotNumber = robotNumber;

            PalletTeachViewModel viewModel = new PalletTeachViewModel(this.languageService, this.logService, this.notificationService,
                                                                        jogDriver, processDriver, this.jogToManager, this.controllerHelper, visualizerHelper, this.settingsService,
                                                                        projectData, frameData);

            PalletTeachView control = new PalletTeachView(this.notificationService);
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 700,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_PalletTeachView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool wasCanceled = true;
            // A fresh list copies the locations out of the process settings before the view model
            // is disposed.
            List<LocationData> listing = new List<LocationData>();
            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                // Locations are collected on both OK and Cancel. Only OK hands the list to
                // createdLocations.
                listing.AddRange(viewModel.Process.Settings.CreatedLocations);
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (!wasCanceled)
            {
                createdLocations = listing;
            }

            return !wasCanceled;
        }
        /// <summary>
        /// Run the UI for the safety zone configuration process
        /// </summary>
        /// <param name="robotDescriptor">The robot descriptor to extract the safety setup from</param>
        public void ShowSafetyZoneUI(RobotDescriptor robotDescriptor)
        {
            int robotNumber = this.selectedRobotService.SelectedRobot;

            // No display is passed, so this helper is built from a null VisualDisplay.
            RobotVisualizerHelper visualizerHelper = this.visualizerHelperFactory(null);

            ConfigureSafetyZonesViewModel viewModel = new ConfigureSafetyZonesViewModel(this.languageService, this.logService, this.notificationService,
                                                                                        this, this.kinematicService, this.controllerHelper, this.robotDescriptorContext,
                                                                                        visualizerHelper, robotNumber);

            ConfigureSafetyZonesView control = new ConfigureSafetyZonesView(this.notificationService);
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 700,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ConfigureSafetyZonesView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool wasCanceled = true;
            // The safety zone dialog returns nothing, so the OK/Cancel result does not reach the
            // caller.
            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();
        }
        /// <summary>
        /// Run the UI for the auto-start configuration process
        /// </summary>
        public void ShowAutoStartConfigurationUI()
        {
            int robotNumber = this.selectedRobotService.SelectedRobot;
            ConfigureAutoStartViewModel viewModel = new ConfigureAutoStartViewModel(this.languageService, this.logService, this.notificationService,
                                                                                        this, this.controllerHelper, this.projectManager, robotNumber);

            ConfigureAutoStartView control = new ConfigureAutoStartView(this.notificationService);
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 400,
                Width = 700,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ConfigureAutoStartView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            //Request the close when OK or Cancel is clicked
            bool wasCanceled = true;
            // As with safety zones, the outcome stays inside this method and nothing is returned.
            viewModel.Close = (okay) =>
            {
                wasCanceled = !okay;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();
        }
        /// <summary>
        /// Ask for macro text
        /// </summary>
        /// <param name="tCSMacro">Macro to edit</param>
        /// <param name="macroName">Returned name</param>
        /// <param name="macroText">Returned macro text</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowTCSMacroEditor(TCSMacro tCSMacro, out string macroName, out string macroText)
        {
            macroText = string.Empty;

            // On cancel the caller gets the macro's original name and empty text, not the previous
            // macro text.
            macroName = tCSMacro.Name;

            TCSMacroEditViewModel viewModel = new TCSMacroEditViewModel(this.languageService, this.logService, tCSMacro);

            TCSMacroEditView control = new TCSMacroEditView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 300,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_TCSMacroEdit_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedText = string.Empty;
            string selectedName = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedText = viewModel.MacroText;
                    selectedName = viewModel.MacroName;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                macroText = selectedText;
                macroName = selectedName;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask for the watch expression
        /// </summary>
        /// <param name="project">The project object owning the watch</param>
        /// <returns>True when an expression was selected</returns>
        public bool ShowWatchExpressionUI(ExecutionState executionState, GplProject project, out string expression)
        {
            // Cancel returns an empty expression.
            expression = string.Empty;

            // The execution state gives the context in which watch expressions are offered. The
            // project parameter is not passed on.
            SelectWatchExpressionViewModel viewModel = new SelectWatchExpressionViewModel(this.languageService, this.logService,
                                                            this.projectManagerCompilationHelper, this.projectCompilationHelper, this.controllerHelper, executionState);

            SelectWatchExpressionView control = new SelectWatchExpressionView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 475,
                Width = 375,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ShowWatchExpressionUI_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedExpression = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedExpression = viewModel.Expression;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                expression = selectedExpression;
            }

            return selectionMade;
        }
        /// <summary>
        /// OPen up the UI for the editing of the data log configuration
        /// </summary>
        /// <returns>True when the data log configuration are saved to disk</returns>
        public bool ShowDataLogConfigurationUI()
        {
            // The view model saves to disk through dataLogManager. The return value reports
            // whether it was closed by accepting.
            EditDataCollectionConfigurationViewModel viewModel = new EditDataCollectionConfigurationViewModel(this.languageService, this.logService,
                                                                        this, this.dataLogManager);

            EditDataCollectionConfigurationView control = new EditDataCollectionConfigurationView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 475,
                Width = 700,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ShowDataLogConfigurationUI_Title"),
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
        /// <summary>
        /// Ask to edit a log configuration name
        /// </summary>
        /// <param name="name">The selected name to use</param>
        /// <returns>True when a name was selected</returns>
        public bool ShowEditLogConfigurationName(out string name)
        {
            // Cancel returns an empty name.
            name = string.Empty;

            NewLogConfigurationNameViewModel viewModel = new NewLogConfigurationNameViewModel(this.languageService, this.logService);

            NewLogConfigurationNameView control = new NewLogConfigurationNameView();
            control.DataContext = viewModel;

            Window window = new Window()
            {
                Content = control,
                Height = 135,
                Width = 300,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_ShowEditLogConfigurationName_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string newName = string.Empty;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    newName = viewModel.NewName;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                name = newName;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask to edit a data ID selection
        /// </summary>
        /// <param name="value">The selected data ID</param>
        /// <returns>True when a data ID was selected</returns>
        public bool ShowDataIDSelectionUI(out ParameterDatabase value)
        {
            // None tells the caller that no data ID was chosen.
            value = ParameterDatabase.None;

            SelectParameterDatabaseIDViewModel viewModel = new SelectParameterDatabaseIDViewModel(this.languageService, this.logService);

            SelectParameterDatabaseIDView control = new SelectParameterDatabaseIDView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 300,
                Width = 500,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ShowDataIDSelectionUI_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            ParameterDatabase newSelection = ParameterDatabase.None;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // Throws if accept is reached with no group item selected.
                    newSelection = viewModel.SelectedGroupItem.Item;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                value = newSelection;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask to select a profile from a given file
        /// </summary>
        /// <param name="project">Project owning the file</param>
        /// <param name="file">Project file owning the profile</param>
        /// <param name="profile">Selected data</param>
        /// <returns>True when a selection is made</returns>
        public bool ShowSelectProfileUI(GplProject project, GplFile file, out ProfileData profile)
        {
            // Only the profile is returned to the caller. The owning file output is dropped.
            return this.ShowDataSelectionUI<ProfileData>(project, new GplFile[] { file }, "CALVOBEX_ProfileSelectionView_Title", out GplFile dataFile, out profile);
        }
        /// <summary>
        /// Ask to select a project datum from a set of project files
        /// </summary>
        /// <typeparam name="T">The Data being selected</typeparam>
        /// <param name="project">Project owning the file and data</param>
        /// <param name="files">The files to let the user select a given datum from</param>
        /// <param name="titleKey">The string for the title of the window</param>
        /// <param name="projectDataFile">The file owning the data</param>
        /// <param name="projectData">The given project data selected</param>
        /// <returns>True when a selection is made</returns>
        private bool ShowDataSelectionUI<T>(GplProject project, GplFile[] files, string titleKey, out GplFile projectDataFile, out T projectData) where T : GplProjectData
        {
            projectData = null;
            projectDataFile = null;

            //Setup the view model
            SelectProjectObjectViewModel viewModel = new SelectProjectObjectViewModel(this.languageService, this.logService, project, files,
                                                                                            this.gpoDataManager, p => p is T && !p.IsArray);

            //Setup the view
            SelectProjectObjectView control = new SelectProjectObjectView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 300,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText(titleKey),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            T newSelection = null;
            GplFile selectedFile = null;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // The "as" cast yields null when the selected item is not a T. The predicate
                    // above makes that unlikely but does not stop a null selection.
                    newSelection = viewModel.SelectedItem as T;
                    selectedFile = viewModel.SelectedFile;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                projectData = newSelection;
                projectDataFile = selectedFile;
            }

            return selectionMade;
        }
        /// <summary>
        /// Ask for the IO selection
        /// </summary>
        /// <param name="allowMultiple">True to allow multiple selection, false to allow single Io selection</param>
        /// <param name="isOutput">True to only we digital outputs, false to show all IO</param>
        /// <param name="currentSelection">The io signals currently selected</param>
        /// <param name="selection">The selected IO signal numbers</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowIOSelection(bool allowMultiple, bool isOutput, int[] currentSelection, out int[] selection)
        {
            // Cancel returns an empty array, not null.
            selection = new int[0];

            IOSelectionViewModel viewModel = new IOSelectionViewModel(this.languageService, this.logService,
                                                            this.iOControlManager, allowMultiple, isOutput, currentSelection);

            IOSelectionView control = new IOSelectionView();
            control.DataContext = viewModel;

            // The title key is chosen from the two flags: output-only or all signals, combined
            // with single or multiple selection.
            string textKey;
            if (isOutput)
            {
                textKey = allowMultiple ? "CALVOBEX_ShowIOSelection_DigitalOutput_Multiple_Title" : "CALVOBEX_ShowIOSelection_DigitalOutput_Signle_Title";
            }
            else
            {
                textKey = allowMultiple ? "CALVOBEX_ShowIOSelection_Multiple_Title" : "CALVOBEX_ShowIOSelection_Single_Title";
            }
            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 550,
                Width = 750,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText(textKey),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            int[] ioSelection = null;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                if (accept)
                {
                    // The view model's array is handed to the caller as it is, without a copy.
                    ioSelection = viewModel.CurrentSelection;
                }
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                selection = ioSelection;
            }

            return selectionMade;
        }
        /// <summary>
        /// Open the resource manager tool
        /// </summary>
        /// <param name="project">The project to open the resource manager for</param>
        /// <returns>True when project changes should be committed</returns>
        public bool ShowResourceManagerUI(GplProject project)
        {
            // The result tells the caller whether to commit the project changes made by the
            // resource manager.
            ManageResourcesViewModel viewModel = new ManageResourcesViewModel(this.languageService, this.logService, this.projectCompilationHelper,
                                                                                this.moduleResourceFileHelper, this.statementRegistry, this.gplFormatter, this.projectManager,
                                                                                this.gplProgramFileManager, project);

            ManageResourcesView control = new ManageResourcesView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 550,
                Width = 850,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ManageResourcesView_Title"),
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
        /// <summary>
        /// Open the configure statement UI tool
        /// </summary>
        /// <param name="project">The project to open the configure statement UI for</param>
        /// <param name="statementDefinition">The statement definition base for the statement instance</param>
        /// <param name="statementInstance">The statement instance configuration to use</param>
        /// <returns>True when changes should be committed</returns>
        public bool ShowStatementInstanceEditorUI(GplProject project, StatementDefinitionBase statementDefinition, StatementInstance statementInstance)
        {
            // The statement instance is edited through the view model. The return value says
            // whether those edits should be kept.
            ConfigureStatementInstanceViewModel viewModel = new ConfigureStatementInstanceViewModel(this.languageService, this.logService,
                                                                                                        this.statementRegistry, this,
                                                                                                        statementDefinition, project, statementInstance);

            ConfigureStatementInstanceView control = new ConfigureStatementInstanceView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 550,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_ConfigureStatementInstanceView_Title"),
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
        /// <summary>
        /// Open the project selection dialog
        /// </summary>
        /// <param name="project">The project that was selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowSceneProjectSelectionUI(out GplProject project)
        {
            project = null;

            SelectVisualizerProjectViewModel viewModel = new SelectVisualizerProjectViewModel(this.languageService, this.logService, this.projectManager);

            SelectVisualizerProjectView control = new SelectVisualizerProjectView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 300,
                Width = 250,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = this.languageService.GetLanguageText("CALVOBEX_SelectVisualizerProjectView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            GplProject selecteProject = null;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                // The project is read whether or not the dialog was accepted. Only accept copies
                // it out, so cancel returns null.
                selecteProject = viewModel.SelectedProject;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                project = selecteProject;
            }

            return selectionMade;
        }
        /// <summary>
        /// Open the location configuration dialog
        /// </summary>
        /// <param name="project">The project where to configure the location</param>
        /// <param name="type">The type of location selected</param>
        /// <param name="name">The name of the location selected</param>
        /// <returns>True when a selection was made</returns>
        public bool ShowLocationConfigurationUI(GplProject project, out LocationType type, out string name)
        {
            // Unlike the other dialogs, the name defaults to null here, not to an empty string.
            name = null;
            type = LocationType.Cartesian;

            NewLocationViewModel viewModel = new NewLocationViewModel(this.languageService, this.logService, this.gplNameService);

            NewLocationView control = new NewLocationView();
            control.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = control,
                Height = 175,
                Width = 250,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = this.languageService.GetLanguageText("CALVOBEX_NewLocationView_Title"),
                Owner = WindowUtils.GetActiveWindow()
            };

            bool selectionMade = false;
            string selectedName = null;
            LocationType selecteType = LocationType.Cartesian;
            viewModel.SelectionMode = (accept) =>
            {
                selectionMade = accept;
                // Type and name are read on both outcomes and applied only on accept. Cancel
                // leaves name null and the type as Cartesian.
                selecteType = viewModel.LocationType;
                selectedName = viewModel.NewName;
                window.Close();
            };
            window.ShowDialog();

            viewModel.Dispose();

            if (selectionMade)
            {
                name = selectedName;
                type = selecteType;
            }

            return selectionMade;
        }
    }
}
