using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Defines the contract for the general prompt service.
    /// </summary>
    public interface IGeneralPromptService : IPromptService
    {
        #region Notify

        /// <summary>
        /// Notifies the user that the specified project was created by a newer version and cannot
        /// be used.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        void NotifyIncompatibleVisualizerProject(string projectName);

        /// <summary>
        /// Notifies the user of CALVOBEX License security error.
        /// </summary>
        void NotifyCALVOBEXLicenseSecurityError();

        /// <summary>
        /// Notifies the user of updated CALVOBEX license state.
        /// </summary>
        /// <param name="isLicensed">if set to <c>true</c> [is licensed].</param>
        void NotifyCALVOBEXLicenseState(bool isLicensed);

        /// <summary>
        /// Notifies the user of file system restore complete.
        /// </summary>
        void NotifyFileSystemRestoreComplete();

        #endregion Notify

        /// <summary>
        /// Asks the user to confirm the deletion of the specified custom statement.
        /// </summary>
        /// <param name="statementName">Name of the statement.</param>
        /// <returns><see langword="true" /> if delete; otherwise, <see langword="false" />.</returns>
        bool ConfirmDeleteCustomStatement(string statementName);

        /// <summary>
        /// Asks the user to confirm deleting several custom statements at once.
        /// </summary>
        bool ConfirmDeleteCustomStatements();

        /// <summary>
        /// Asks the user to confirm overwriting several custom statements at once.
        /// </summary>
        bool ConfirmOverwriteCustomStatements();

        /// <summary>
        /// Asks the user to confirm overwriting the named custom statement.
        /// </summary>
        bool ConfirmOverwriteCustomStatement(string statementName);

        /// <summary>
        /// Asks the user to confirm overwriting the named custom statement resource.
        /// </summary>
        bool ConfirmOverwriteCustomStatementResource(string resourceName);

        /// <summary>
        /// Asks the user to confirm deleting the named custom statement resource.
        /// </summary>
        bool ConfirmDeleteCustomStatementResource(string resourceName);

        /// <summary>
        /// Asks the user to confirm deleting several custom statement resources at once.
        /// </summary>
        bool ConfirmDeleteCustomStatementResources();

        /// <summary>
        /// Asks the user to confirm overwriting several custom statement resources at once.
        /// </summary>
        bool ConfirmOverwriteCustomStatementResources();

        /// <summary>
        /// Asks the user to confirm a change to the CALVOBEX license network.
        /// </summary>
        bool ConfirmCALVOBEXLicenseNetworkChange();

        /// <summary>
        /// Asks the user to confirm transferring the CALVOBEX license.
        /// </summary>
        bool ConfirmCALVOBEXLicenseTransfer();

        /// <summary>
        /// Asks the user to confirm deleting the named layout.
        /// </summary>
        bool ConfirmDeleteLayout(string layoutName);

        /// <summary>
        /// Asks the user to confirm deleting the named virtual resource.
        /// </summary>
        bool ConfirmDeleteVirtualResource(string name);

        /// <summary>
        /// Asks the user to confirm deleting the named visual display.
        /// </summary>
        bool ConfirmDeleteVisualDisplay(string name);

        /// <summary>
        /// Asks the user to confirm overwriting the named layout.
        /// </summary>
        bool ConfirmOverwriteLayout(string layoutName);

        void ShowCustomStatementsUI();

        /// <summary>
        /// Shows the custom resource editor. isNew tells the editor whether it is creating a
        /// resource or editing an existing one.
        /// </summary>
        bool ShowCustomResourceUI(bool isNew, StatementResource statementResource);

        /// <summary>
        /// Shows the custom statement definition editor. isNew tells the editor whether it is
        /// creating a definition or editing an existing one.
        /// </summary>
        bool ShowCustomStatementDefinitionUI(bool isNew, global::Ralvenia.Common.Code.Statements.Custom.Definition.CustomStatementDefinition statementDefinition);

        void ShowLicenseDisplay();

        /// <summary>
        /// Shows the uninstall key to the user.
        /// </summary>
        void ShowUnInstallKeyDisplay(string key);

        /// <summary>
        /// Shows the UI for picking a layout to load. The name is valid only when the call returns
        /// true.
        /// </summary>
        bool ShowLoadLayoutSelectionUI(out string name);

        /// <summary>
        /// Shows the UI for picking a layout to delete. The name is valid only when the call
        /// returns true.
        /// </summary>
        bool ShowDeleteLayoutSelectionUI(out string name);

        /// <summary>
        /// Shows the UI for entering a layout name to save under. The name is valid only when the
        /// call returns true.
        /// </summary>
        bool ShowSaveLayoutSelectionUI(out string name);

        /// <summary>
        /// Shows the editor for the given visual resource.
        /// </summary>
        bool ShowEditVisualResourceUI(global::Ralvenia.Common.Communication.Managers.VisualResources.VisualResource visualResource);

        void ShowDefaultRobotConfigurationUI();

        /// <summary>
        /// Shows the CAD import UI. All out values are meaningful only when the call returns true.
        /// </summary>
        bool ShowCadImportUI(out string cadFile, out string[] convertedFiles, out GplTransform originOffset, out string thumbnailImage, out string friendlyName, out string category);
    }
}
