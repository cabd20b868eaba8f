using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Processes.Vision.Stereoscopic;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using System;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Defines the contract for the CALVOBEX prompt service.
    /// </summary>
    public interface IGDSPromptService : IPromptService
    {
        #region With Answer

        /// <summary>
        /// Asks the user to confirm if the specified project should be deleted.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if delete; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectDelete(GplProject project);

        /// <summary>
        /// Asks the user to confirm clearing the projects held in memory. Returns true to proceed.
        /// </summary>
        bool ConfirmClearMemoryProjects();

        /// <summary>
        /// Asks the user to confirm if changes to the specified project should be discarded.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if discard; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectDiscard(GplProject project);

        /// <summary>
        /// Asks the user to confirm if the specified project file for the project should be
        /// deleted.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <param name="file">The <see cref="GplFile" />.</param>
        /// <returns><see langword="true" /> if delete; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectFileDelete(GplProject project, GplFile file);

        /// <summary>
        /// Asks the user to confirm if the specified project should be exported.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if exported; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectExport(GplProject project);

        /// <summary>
        /// Asks the user to confirm if the specified project should be copied.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if copied; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectCopy(GplProject project);

        /// <summary>
        /// Asks the user to confirm if the specified variable in a project should be deleted.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <param name="variableName">The variable name.</param>
        /// <param name="isArray">Indicates if the variable is an array variable.</param>
        /// <param name="count">Indicates the list of output variable count.</param>
        /// <returns>
        /// <see langword="true" /> if delete variable is confirmed; otherwise, <see langword="false" />.
        /// </returns>
        bool ConfirmVariableDelete(GplProject project, string variableName, bool isArray, int count);

        /// <summary>
        /// Asks the user to confirm if the marked variables in a project should be deleted.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns>
        /// <see langword="true" /> if delete marked variables is confirmed; otherwise, <see langword="false" />.
        /// </returns>
        bool ConfirmMultiVariableDelete(GplProject project);

        /// <summary>
        /// Asks the user to confirm if the specified project should be saved.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if save; otherwise, <see langword="false" />.</returns>
        bool ConfirmProjectSaveForOperation(GplProject project);

        /// <summary>
        /// Asks the user to confirm if the application should exit with unsaved projects.
        /// </summary>
        /// <param name="isGplUnsaved">if set to <c>true</c> to indicate that there are unsaved GPL
        /// projects.</param>
        /// <param name="isVisionUnsaved">if set to <c>true</c> to indicate that there are unsaved
        /// vision projects.</param>
        /// <returns><see langword="true" /> if exit; otherwise, <see langword="false" />.</returns>
        bool ConfirmExitWithUnsavedProjects(bool isGplUnsaved, bool isVisionUnsaved);

        /// <summary>
        /// Asks the user to confirm unlinking the specified repository. Returns true to proceed.
        /// </summary>
        bool ConfirmRepositoryUnlink(ProjectRepository projectRepository);

        /// <summary>
        /// Asks the user to confirm deleting the specified sequence state.
        /// </summary>
        bool ConfirmStateDelete(ISequenceState state);

        /// <summary>
        /// Asks the user to confirm deleting a user transition. The state is passed with the
        /// transition so the prompt can name the state it leaves.
        /// </summary>
        bool ConfirmUserTransitionDelete(ISequenceState state, IStateTransition transition);

        /// <summary>
        /// Asks the user to confirm making the specified state the initial state of its sequence.
        /// </summary>
        bool ConfirmSetInitialState(ISequenceState state);

        /// <summary>
        /// Asks the user to confirm adding resources to the specified project. Returns true to
        /// proceed.
        /// </summary>
        bool ConfirmAddProjectResources(GplProject project);

        /// <summary>
        /// Asks the user to confirm setting the tool. Returns true to proceed.
        /// </summary>
        bool ConfirmSetTool();

        /// <summary>
        /// Asks the user to confirm resetting the tool. Returns true to proceed.
        /// </summary>
        bool ConfirmResetTool();

        /// <summary>
        /// Asks the user to confirm replacing the vision server address. Both the old and the new
        /// address are passed so they can be shown together.
        /// </summary>
        bool ConfirmUpdateVisionServerAddress(string fromAddress, string toAddress);

        /// <summary>
        /// Asks the user to confirm deleting the named TCS macro.
        /// </summary>
        bool ConfirmDeleteTCSMacro(string name);

        /// <summary>
        /// Asks the user to confirm deleting the named TCS command.
        /// </summary>
        bool ConfirmDeleteTCSCommand(string name);

        /// <summary>
        /// Confirms running the project while the specified sequence is in error.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="sequenceName">Name of the sequence.</param>
        bool ConfirmRunProjectWithSequenceInError(GplProject project, string sequenceName);

        /// <summary>
        /// Confirms running the project while the named sequence is out of sync. Returns true to
        /// run anyway.
        /// </summary>
        bool ConfirmRunProjectWithOutOfSyncSequence(GplProject project, string sequenceName);

        /// <summary>
        /// Confirms running the project while resources needed by the named sequence are missing.
        /// Returns true to run anyway.
        /// </summary>
        bool ConfirmRunProjectWithMissingSequenceResources(GplProject project, string sequenceName);

        /// <summary>
        /// Confirms running the project while the GPL file of the named sequence is missing.
        /// Returns true to run anyway.
        /// </summary>
        bool ConfirmRunProjectWithMissingSequenceGplFile(GplProject project, string sequenceName);

        /// <summary>
        /// Confirms from the user that the file should be overwritten.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="fileName">Name of the file.</param>
        bool ConfirmOverwriteProjectFile(GplProject project, string fileName);

        /// <summary>
        /// Confirms from the user that the file on disk should be overwritten.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        bool ConfirmOverwriteFile(string fileName);

        /// <summary>
        /// Asks the user to confirm deleting the named log configuration.
        /// </summary>
        bool ConfirmDeleteLogConfiguration(string name);

        /// <summary>
        /// Asks the user to confirm overwriting the named log configuration.
        /// </summary>
        bool ConfirmOverwriteLogConfiguration(string name);

        /// <summary>
        /// Asks the user to confirm clearing a visual scene. The two flags say whether project data
        /// and resources are cleared along with it.
        /// </summary>
        bool ConfirmClearVisualScene(string sceneName, bool projectData, bool resources);

        #endregion With Answer

        #region Notify

        /// <summary>
        /// Notifies the user that the specified variable already exists.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <param name="variableName">The variable name.</param>
        void NotifyVariableExists(GplProject project, string variableName);

        /// <summary>
        /// Notifies the user that the specified file already exists.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <param name="fileName">The file name.</param>
        void NotifyFileExists(GplProject project, string fileName);

        /// <summary>
        /// Notifies the user that the project is running.
        /// </summary>
        /// <param name="projectName">The project.</param>
        void NotifyProjectRunning(string projectName);

        /// <summary>
        /// Notifies the user that the project cannot be copied because it hasn't been saved.
        /// </summary>
        /// <param name="projectName">The project.</param>
        void NotifyCannotCopyProjectNotSaved(string projectName);

        /// <summary>
        /// Notifies the user that the state name is duplicate.
        /// </summary>
        /// <param name="stateName">Name of the state.</param>
        void NotifyDuplicateStateName(string stateName);

        /// <summary>
        /// Notifies the user that the specified gpl file associated with the selected sequence is
        /// missing.
        /// </summary>
        /// <param name="gplFileName">Name of the GPL file.</param>
        void NotifyMissingSequenceGplFile(string gplFileName);

        /// <summary>
        /// Notifies the user that safety zones are updated in controller.
        /// </summary>
        void NotifySafetyZonesUpdated();

        /// <summary>
        /// Notifies the user that auto start properties are updated in controller.
        /// </summary>
        void NotifyAutoStartUpdated();

        /// <summary>
        /// Notifies the user that a file was protected. Both the unprotected and the protected file
        /// names are passed so the prompt can name each one.
        /// </summary>
        void NotifyFileProtected(string unprotectedFileName, string protectedFileName);

        /// <summary>
        /// Notifies the user that a file was unprotected. Both file names are passed, as for the
        /// protect notice.
        /// </summary>
        void NotifyFileUnProtected(string unprotectedFileName, string protectedFileName);

        /// <summary>
        /// Notifies the user that statements contain errors.
        /// </summary>
        void NotifyStatementErrors();

        /// <summary>
        /// Notifies the user that an object file of the named project is missing.
        /// </summary>
        void NotifyMissingObjectFile(string projectName);

        #endregion Notify

        #region User Inputs

        /// <summary>
        /// Shows the create project UI which allows the user to enter the name of the project,
        /// select the repository, and chose project type.
        /// </summary>
        /// <param name="allowControllerProjects">If set to <c>true</c> [allow controller
        /// projects].</param>
        /// <param name="allowProjectTypeSelection">if set to <c>true</c> [allow project type
        /// selection].</param>
        /// <param name="defaultName">Default name of the project.</param>
        /// <param name="defaultRepository">The default project repository.</param>
        /// <param name="name">Name of the project.</param>
        /// <param name="repository">The project repository.</param>
        /// <param name="projectType">Type of the project.</param>
        /// <returns><see langword="true" /> if accepted; otherwise, <see langword="false" />.</returns>
        bool ShowCreateProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository, out string name, out ProjectRepository repository, out DefaultProjectType projectType);

        /// <summary>
        /// Shows the copy project UI which allows the user to enter the name of the project,
        /// select the repository, and chose project type.
        /// </summary>
        /// <param name="allowControllerProjects">If set to <c>true</c> [allow controller
        /// projects].</param>
        /// <param name="allowProjectTypeSelection">if set to <c>true</c> [allow project type
        /// selection].</param>
        /// <param name="defaultName">Default name of the project.</param>
        /// <param name="defaultRepository">The default project repository.</param>
        /// <param name="name">Name of the project.</param>
        /// <param name="repository">The project repository.</param>
        /// <param name="projectType">Type of the project.</param>
        /// <returns><see langword="true" /> if accepted; otherwise, <see langword="false" />.</returns>
        bool ShowCopyProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository, out string name, out ProjectRepository repository, out DefaultProjectType projectType);

        /// <summary>
        /// Shows the import project UI which allows the user to enter the name of the project,
        /// select the repository, and chose project type.
        /// </summary>
        /// <param name="allowControllerProjects">If set to <c>true</c> [allow controller
        /// projects].</param>
        /// <param name="allowProjectTypeSelection">if set to <c>true</c> [allow project type
        /// selection].</param>
        /// <param name="defaultName">Default name of the project.</param>
        /// <param name="defaultRepository">The default project repository.</param>
        /// <param name="name">Name of the project.</param>
        /// <param name="repository">The project repository.</param>
        /// <param name="projectType">Type of the project.</param>
        /// <returns><see langword="true" /> if accepted; otherwise, <see langword="false" />.</returns>
        bool ShowImportProjectUI(bool allowControllerProjects, bool allowProjectTypeSelection, string defaultName, ProjectRepository defaultRepository, out string name, out ProjectRepository repository, out DefaultProjectType projectType);

        /// <summary>
        /// Shows the edit project properties UI for the specified project.
        /// </summary>
        /// <param name="project">The <see cref="GplProject" />.</param>
        /// <returns><see langword="true" /> if updated; otherwise, <see langword="false" />.</returns>
        bool ShowEditProjectPropertiesUI(GplProject project);

        /// <summary>
        /// Shows the select source UI which allows a user to select the repository source for the
        /// specified project.
        /// </summary>
        /// <param name="allowControllerProjects">if set to <c>true</c> [allow controller
        /// projects].</param>
        /// <param name="projectName">The project name.</param>
        /// <param name="defaultRepository">The default project repository.</param>
        /// <param name="repository">The project repository.</param>
        /// <returns><see langword="true" /> if updated; otherwise, <see langword="false" />.</returns>
        bool ShowSelectSourceUI(bool allowControllerProjects, string projectName, ProjectRepository defaultRepository, out ProjectRepository repository);

        /// <summary>
        /// Shows the create new object UI which allows the user to select the new GPL file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="allowScenes">if set to <c>true</c> [allow scenes].</param>
        /// <param name="kind">The kind.</param>
        /// <returns><see langword="true" /> if the user has entered a valid name; otherwise, <see langword="false" />.</returns>
        bool ShowCreateNewObjectUI(out string fileName, bool allowScenes, out GplFileType kind);

        /// <summary>
        /// Rename Object File name.
        /// </summary>
        bool ShowRenameObjectUI(string fileName, GplFileType kind, out string newName);

        /// <summary>
        /// Shows the create new variable UI which allows the user to select a variable name.
        /// </summary>
        /// <param name="allowArray">if set to <c>true</c> [allow array].</param>
        /// <param name="forceArray">if set to <c>true</c> [force array].</param>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="isArray">if set to <c>true</c> [is array].</param>
        /// <param name="depth">The depth.</param>
        /// <returns><see langword="true" /> if OK is hit; otherwise, <see langword="false" />.</returns>
        bool ShowCreateNewVariableUI(bool allowArray, bool forceArray, ref string variableName, out bool isArray, out int depth);

        /// <summary>
        /// Shows the rename symbol UI which allows the user to rename the specified symbol name.
        /// </summary>
        /// <param name="symbolName">Name of the symbol.</param>
        /// <param name="newSymbolName">New name of the symbol.</param>
        /// <returns><see langword="true" /> if the user has entered a valid name; otherwise, <see langword="false" />.</returns>
        bool ShowRenameSymbolUI(string symbolName, out string newSymbolName);

        /// <summary>
        /// Shows the rename project UI which allows the user to select the new GPL project name.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="newProjectName">New name of the project.</param>
        /// <returns><see langword="true" /> if the user has entered a valid name; otherwise, <see langword="false" />.</returns>
        bool ShowRenameProjectUI(string projectName, out string newProjectName);

        /// <summary>
        /// Shows the create new project library UI which allows the user to select the new GPL project library.
        /// </summary>
        /// <param name="availableLibraryProjects">saved projects available for library</param>
        /// <param name="libraryName">Name of the library file to save.</param>
        /// <returns><see langword="true" /> if the user has entered a valid name; otherwise, <see langword="false" />.</returns>
        bool ShowNewProjectLibraryUI(string[] availableLibraryProjects, out string libraryName);

        /// <summary>
        /// Shows the protection UI which allows the user to enter a password and description for
        /// encryption.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="password">The password.</param>
        /// <param name="description">The description.</param>
        /// <returns><see langword="true" /> if entered; otherwise, <see langword="false" />.</returns>
        bool ShowProtectionUI(string fileName, out string password, out string description);

        /// <summary>
        /// Shows the unprotection UI which allows the user to enter the correct password for
        /// decryption.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="description">The description description.</param>
        /// <param name="password">The password.</param>
        /// <returns><see langword="true" /> if entered; otherwise, <see langword="false" />.</returns>
        bool ShowUnprotectionUI(string fileName, string description, out string password);

        /// <summary>
        /// Shows the breakpoint mode UI which allows the user to select the current breakpoint mode.
        /// </summary>
        /// <param name="mode">The existing mode.</param>
        /// <param name="customErrorCodes">The existing list of custom error codes.</param>
        /// <param name="selectedMode">The selected mode.</param>
        /// <param name="selectedErrorCodes">The selected list of custom error codes.</param>
        /// <returns><see langword="true" /> if entered; otherwise, <see langword="false" />.</returns>
        bool ShowBreakpointModeUI(BreakpointExecutionMode mode, int[] customErrorCodes, out BreakpointExecutionMode selectedMode, out int[] selectedErrorCodes);

        /// <summary>
        /// Shows the scan controllers UI which allows the user to select which controller to connect.
        /// </summary>
        /// <param name="allowConnection">if set to <c>true</c> [allow connection].</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <returns><see langword="true" /> if entered; otherwise, <see langword="false" />.</returns>
        bool ShowScanControllersUI(bool allowConnection, out string ipAddress);

        /// <summary>
        /// Shows the select project repository UI which allows the user to display the saved
        /// connected drives on selecting the personal repository type.
        /// </summary>
        /// <param name="alias">The project repository alias returned when available.</param>
        /// <param name="location">The project repository location returned when available.</param>
        /// <returns><see langword="true" /> if select is clicked; otherwise, <see langword="false" />.</returns>
        bool ShowSelectProjectRepositoryUI(out string alias, out string location);

        /// <summary>
        /// Shows the create state name UI which allows the user to enter the state name.
        /// </summary>
        /// <param name="stateName">Name of the state.</param>
        /// <returns><see langword="true" /> if the user has entered a valid state name; otherwise, <see langword="false" />.</returns>
        bool ShowCreateStateNameUI(out string stateName);

        /// <summary>
        /// Shows the copy state name UI which allows the user to enter the state name.
        /// </summary>
        /// <param name="stateName">Name of the state.</param>
        /// <returns><see langword="true" /> if the user has entered a valid state name; otherwise, <see langword="false" />.</returns>
        bool ShowCopyStateNameUI(out string stateName);

        /// <summary>
        /// Shows the edit state name UI which allows the user to modify the state name.
        /// </summary>
        /// <param name="stateName">Name of the state.</param>
        /// <returns><see langword="true" /> if the user has entered a valid state name; otherwise, <see langword="false" />.</returns>
        bool ShowEditStateNameUI(out string stateName);

        /// <summary>
        /// Shows the UI for picking a reference for an input argument of a statement instance. The
        /// project supplies the choices.
        /// </summary>
        bool ShowSelectReferenceUI(InputArgumentInstanceItemCore argumentInstance, StatementInstance statementInstance, GplProject project);

        /// <summary>
        /// Shows the UI for picking one output of the given statement instances. The selection is
        /// valid only when the call returns true.
        /// </summary>
        bool ShowOutputArgumentSelectionUI(IEnumerable<StatementInstanceItem> stateInstances, out CALVOBEX.ViewModels.Editors.Sequences.Outputs.StatementOutputItem selection);

        /// <summary>
        /// Shows the editor for a conditional item. The result goes to the out parameter, so the
        /// item passed in keeps its original value if the user cancels.
        /// </summary>
        bool ShowConditionalItemUI(ISequenceState state, IEnumerable<StatementInstanceItem> stateInstances, ConditionalItemBase item, out ConditionalItemBase editedItem);

        /// <summary>
        /// Shows the UI for creating or editing a user transition. The lookup is a function so
        /// statement instances are read when the dialog needs them, not when it opens.
        /// </summary>
        bool ShowCreateOrEditUserTransition(ISequenceState state, ISequenceState[] availableStates, Func<StatementInstanceItem[]> stateInstanceItemsLookup, IUserTransition transition);

        /// <summary>
        /// Shows the editor for a conditional collection of a state. The collection is passed in
        /// and no edited copy is returned.
        /// </summary>
        bool ShowConditionalCollectionEditor(ISequenceState state, Func<StatementInstanceItem[]> stateInstanceItemsLookup, ConditionalCollection conditionalCollection);

        /// <summary>
        /// Shows the three point frame teach UI. The vision location handler is called on demand to
        /// supply a location, and the frame is valid only when the call returns true.
        /// </summary>
        bool ShowThreePointFrameUI(VisualDisplay visualDisplay, Func<GplTransform> visionLocationHandler, out GplTransform frameLocation);

        /// <summary>
        /// Shows the tool teach UI. The calculated tool is valid only when the call returns true.
        /// </summary>
        bool ShowToolTeachUI(VisualDisplay visualDisplay, out GplTransform calculatedTool);

        /// <summary>
        /// Shows the pallet teach UI, which creates locations from the frame data. The created
        /// locations are valid only when the call returns true.
        /// </summary>
        bool ShowPalletTeachUI(VisualDisplay visualDisplay, IEnumerable<GplProjectData> projectData, FrameData frameData, out IEnumerable<LocationData> createdLocations);

        /// <summary>
        /// Shows the safety zone UI for the given robot. Nothing is returned, so the caller cannot
        /// tell whether the user accepted or cancelled.
        /// </summary>
        void ShowSafetyZoneUI(global::Ralvenia.Common.Communication.Controllers.RobotDescriptor robotDescriptor);

        /// <summary>
        /// Shows the auto start configuration UI. Nothing is returned to the caller.
        /// </summary>
        void ShowAutoStartConfigurationUI();

        /// <summary>
        /// Shows the TCS macro editor. The new name and text come back through out parameters and
        /// are meaningful only when the call returns true.
        /// </summary>
        bool ShowTCSMacroEditor(TCSMacro tCSMacro, out string macroName, out string macroText);

        /// <summary>
        /// Shows the UI for entering a watch expression in the given execution state.
        /// </summary>
        bool ShowWatchExpressionUI(ExecutionState executionState, GplProject project, out string expression);

        /// <summary>
        /// Shows the data log configuration UI. Returns true when accepted.
        /// </summary>
        bool ShowDataLogConfigurationUI();

        /// <summary>
        /// Shows the UI for entering a log configuration name. The name is valid only when the call
        /// returns true.
        /// </summary>
        bool ShowEditLogConfigurationName(out string name);

        /// <summary>
        /// Shows the UI for picking a parameter database entry. The value is valid only when the
        /// call returns true.
        /// </summary>
        bool ShowDataIDSelectionUI(out global::Ralvenia.Common.Communication.Controllers.ParameterDatabase value);

        /// <summary>
        /// Shows the UI for picking a profile for a file of the project. The profile is valid only
        /// when the call returns true.
        /// </summary>
        bool ShowSelectProfileUI(GplProject project, GplFile file, out ProfileData profile);

        /// <summary>
        /// Shows the IO selection UI. The current selection is passed so it can be preselected.
        /// With allowMultiple false the result is expected to hold at most one entry.
        /// </summary>
        bool ShowIOSelection(bool allowMultiple, bool isOutput, int[] currentSelection, out int[] selection);

        /// <summary>
        /// Shows the resource manager for the specified project.
        /// </summary>
        bool ShowResourceManagerUI(GplProject project);

        /// <summary>
        /// Shows the editor for a statement instance built from the given definition.
        /// </summary>
        bool ShowStatementInstanceEditorUI(GplProject project, StatementDefinitionBase statementDefinition, StatementInstance statementInstance);

        /// <summary>
        /// Shows the UI for picking a project for a scene. The project is valid only when the call
        /// returns true.
        /// </summary>
        bool ShowSceneProjectSelectionUI(out GplProject project);

        #endregion User Inputs

        /// <summary>
        /// Shows the location configuration UI. The type and name are valid only when the call
        /// returns true.
        /// </summary>
        bool ShowLocationConfigurationUI(GplProject project, out LocationType type, out string name);
    }
}
