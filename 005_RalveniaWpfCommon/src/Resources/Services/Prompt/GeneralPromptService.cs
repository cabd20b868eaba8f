using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Settings.DefaultRobot;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Settings.Resources;
using Ralvenia.Wpf.Common.General.ViewModels.Layout;
using Ralvenia.Wpf.Common.General.ViewModels.License;
using Ralvenia.Wpf.Common.General.ViewModels.Processes.CadImport;
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Ralvenia.Wpf.Common.General.Views.Drawing.Settings.DefaultRobot;
using Ralvenia.Wpf.Common.General.Views.Drawing.Settings.Resources;
using Ralvenia.Wpf.Common.General.Views.Layout;
using Ralvenia.Wpf.Common.General.Views.License;
using Ralvenia.Wpf.Common.General.Views.Processes.CadImport;
using Ralvenia.Wpf.Common.General.Views.Statements;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.CAD;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Visualization;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.Resources.Services.Prompt
{
    /// <summary>
    /// Provides features for displaying commands for the configuration controller.
    /// </summary>
    /// <remarks>
    /// Implements the <see cref="Ralvenia.Wpf.Common.Resources.Services.Prompt.PromptService" />
    /// Implements the <see cref="Ralvenia.Wpf.Common.Resources.Services.Prompt.IGeneralPromptService" />
    /// </remarks>
    public class GeneralPromptService : PromptService, IGeneralPromptService
    {
        /// <summary>
        /// The dependencies below are held only to be handed to the view models of the windows this
        /// service opens. Several windows share the same instances, such as visualResourceManager
        /// for the resource, robot and CAD windows.
        /// </summary>
        private readonly ILanguageService languageService;

        private readonly ILogService logService;

        private readonly INotificationService notificationService;

        private readonly IStatementRegistry statementRegistry;

        private readonly IStatementResourceManager statementResourceManager;

        private readonly ICustomStatementDefinitionManager customStatementDefinitionManager;

        private readonly IProtectionService protectionService;

        private readonly IApplicationLicenseService applicationLicenseService;

        private readonly ILayoutManager layoutManager;

        private readonly IKinematicService kinematicService;

        private readonly ConnectionManager connectionManager;

        private readonly VisualResourceManager visualResourceManager;

        private readonly IRobotDescriptorContext robotDescriptorContext;

        private readonly ICadImportService cadImportService;

        private readonly IVisualizerContext visualizerContext;

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralPromptService" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="statementResourceManager">The statement resource manager.</param>
        /// <param name="customStatementDefinitionManager">The custom statement definition manager.</param>
        /// <param name="protectionService">The protection service.</param>
        /// <param name="applicationLicenseService">The application license service.</param>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="kinematicService">The kinematic service.</param>
        /// <param name="connectionManager">The connection manager.</param>
        /// <param name="visualResourceManager">The visual resource manager.</param>
        /// <param name="robotDescriptorContext">The robot descriptor context.</param>
        /// <param name="cadImportService">The service for importing cad files.</param>
        /// <param name="visualizerContext">The visualizer context.</param>
        public GeneralPromptService(ILanguageService languageService, ILogService logService, INotificationService notificationService,
            IStatementRegistry statementRegistry, IStatementResourceManager statementResourceManager, ICustomStatementDefinitionManager customStatementDefinitionManager, IProtectionService protectionService,
            IApplicationLicenseService applicationLicenseService, ILayoutManager layoutManager, IKinematicService kinematicService, ConnectionManager connectionManager, VisualResourceManager visualResourceManager,
            IRobotDescriptorContext robotDescriptorContext, ICadImportService cadImportService, IVisualizerContext visualizerContext)
                : base(languageService)
        {
            // The base class receives the language service for its own translation, and this class
            // keeps its own copy to build window titles and view models.
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.statementRegistry = statementRegistry;
            this.statementResourceManager = statementResourceManager;
            this.customStatementDefinitionManager = customStatementDefinitionManager;
            this.protectionService = protectionService;
            this.applicationLicenseService = applicationLicenseService;
            this.layoutManager = layoutManager;
            this.kinematicService = kinematicService;
            this.connectionManager = connectionManager;
            this.visualResourceManager = visualResourceManager;
            this.robotDescriptorContext = robotDescriptorContext;
            this.cadImportService = cadImportService;
            this.cadImportService = cadImportService;
            this.visualizerContext = visualizerContext;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Notifies the CALVOBEX license security error.
        /// </summary>
        public void NotifyCALVOBEXLicenseSecurityError()
        {
            // Hand shows the error icon. Only OK is offered because this is a notification, not a
            // question.
            ShowMessage("ErrorDetected_Caption", "CALVOBEX_License_SecurityError_Message", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Notifies the state of the CALVOBEX license.
        /// </summary>
        /// <param name="isLicensed">if set to <c>true</c> [is licensed].</param>
        public void NotifyCALVOBEXLicenseState(bool isLicensed)
        {
            // Caption, message and icon are all chosen from the same flag, so the box always shows
            // one consistent state: information for a detected license, Hand for a missing one.
            string captionKey = isLicensed ? "CALVOBEX_LicenseDetected_Message" : "CALVOBEX_LicenseNotDetected_Message";
            string messageKey = isLicensed ? "Success_Caption" : "ErrorDetected_Caption";
            MessageBoxImage image = isLicensed ? MessageBoxImage.Information : MessageBoxImage.Hand;

            ShowMessage(messageKey, captionKey, MessageBoxButton.OK, image);
        }

        /// <summary>
        /// Notifies the file system restore complete.
        /// </summary>
        public void NotifyFileSystemRestoreComplete()
        {
            // Asterisk shows the information icon for a successful restore.
            ShowMessage("Success_Caption", "CALVOBEX_FileManager_RestoreComplete_Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Notifies the user of a project that the visualizer cannot use.
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        public void NotifyIncompatibleVisualizerProject(string projectName)
        {
            // The translated text serves as the format string and the project name as its first
            // argument. A translation that lacks a matching placeholder makes string.Format throw
            // or drop the name.
            string message = string.Format(Translate("CALVOBEX_3DVisualizer_InvalidProject_Message"), projectName);

            ShowMessage("ErrorDetected_Caption", message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Asks the user if they want to delete a single custom statement.
        /// </summary>
        /// <param name="statementName">The name of the statement to delete.</param>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue deleting the statement; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmDeleteCustomStatement(string statementName)
        {
            // The statement name is inserted into the translated template. Each per-item confirm
            // below follows the same pattern, while the all-items variants use the translated text
            // unchanged.
            string message = string.Format(Translate("CALVOBEX_DeleteCustomStatement_ConfirmRemove_Message"), statementName);

            // This returns true only for OK. Cancel or dismissing the box returns false, so
            // callers go ahead with the delete only on an explicit OK.
            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to delete all custom statements.
        /// </summary>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue deleting the statements; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmDeleteCustomStatements()
        {
            string message = Translate("CALVOBEX_DeleteCustomStatement_ConfirmRemoveAll_Message");

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to overwrite all custom statements.
        /// </summary>
        public bool ConfirmOverwriteCustomStatements()
        {
            string message = Translate("CALVOBEX_OverwriteCustomStatement_ConfirmOverwriteAll_Message");

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to overwrite a custom statement.
        /// </summary>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue overwriting the statement; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmOverwriteCustomStatement(string statementName)
        {
            string message = string.Format(Translate("CALVOBEX_OverwriteCustomStatement_ConfirmOverwrite_Message"), statementName);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to overwrite a custom statement resource.
        /// </summary>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue overwriting the resource; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmOverwriteCustomStatementResource(string resourceName)
        {
            string message = string.Format(Translate("CALVOBEX_OverwriteCustomResource_ConfirmOverwrite_Message"), resourceName);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to delete a single custom statement resource.
        /// </summary>
        /// <param name="resourceName">The name of the resource to delete.</param>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue deleting the resource; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmDeleteCustomStatementResource(string resourceName)
        {
            string message = string.Format(Translate("CALVOBEX_DeleteCustomResource_ConfirmRemove_Message"), resourceName);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to delete all custom statement resources.
        /// </summary>
        /// <returns>
        /// 	<see langword="true" /> if the user wants to continue deleting the resources; otherwise, <see langword="false" />.
        /// </returns>
        public bool ConfirmDeleteCustomStatementResources()
        {
            string message = Translate("CALVOBEX_DeleteCustomResource_ConfirmRemoveAll_Message");

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they want to overwrite all custom statement resources.
        /// </summary>
        public bool ConfirmOverwriteCustomStatementResources()
        {
            string message = Translate("CALVOBEX_OverwriteCustomResource_ConfirmOverwriteAll_Message");

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Confirms the CALVOBEX license network change.
        /// </summary>
        public bool ConfirmCALVOBEXLicenseNetworkChange()
        {
            // The message key is passed directly rather than translated here, as ShowMessage's
            // keys are in the notify methods.
            return AskOkayCancelConfirmation("Confirm_Title", "PV_LicenseNetworkChange_Message", MessageBoxImage.Question);
        }

        /// <summary>
        /// Confirms the CALVOBEX license transfer.
        /// </summary>
        public bool ConfirmCALVOBEXLicenseTransfer()
        {
            // License transfer is a two-step confirmation. A Warning-style OK/Cancel prompt comes
            // first, and the license confirm window opens only if the user accepts it. Cancelling
            // the first prompt returns false without building any view model.
            bool canContinue = AskOkayCancelConfirmation("Confirm_Title", "CALVOBEX_LicenseTransfer_Message", MessageBoxImage.Warning);
            if (!canContinue)
            {
                return false;
            }

            LicenseConfirmViewModel viewModel = new LicenseConfirmViewModel(languageService, logService, applicationLicenseService);

            LicenseConfirmView view = new LicenseConfirmView();
            view.DataContext = viewModel;

            // The license windows use a plain Window with NoResize and fixed sizes. The other
            // dialogs use DisplayWindow with a resize grip.
            Window window = new Window()
            {
                Content = view,

                Height = 230,
                Width = 450,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("CALVOBEX_LicenseView_ConfirmTitle"),

                Owner = WindowUtils.GetActiveWindow()
            };
            // This reset is needed because canContinue still holds true from the first prompt. If
            // the user closes the window from the title bar, the Close delegate never runs, so the
            // method must return false in that case rather than the earlier answer.
            canContinue = false;
            // The view model reports its result only through this callback. The callback stores
            // the answer in the captured local before closing the window, so the value is already
            // set when ShowDialog returns.
            viewModel.Close = new Action<bool>(delegate (bool accept)
            {
                canContinue = accept;
                window.Close();
            });

            // ShowDialog blocks until the window closes. The view model is disposed only after
            // that, so nothing disposes it while the dialog still uses it.
            window.ShowDialog();
            viewModel.Dispose();

            return canContinue;
        }

        /// <summary>
        /// Asks the user if they would like to delete a layout.
        /// </summary>
        /// <param name="layoutName">The name of the layout to delete.</param>
        public bool ConfirmDeleteLayout(string layoutName)
        {
            string message = string.Format(Translate("CALVOBEX_ConfirmDeleteLayout_Message"), layoutName);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they would like to delete a thumbnail image.
        /// </summary>
        /// <param name="name">The name of the thumbnail image to remove.</param>
        public bool ConfirmDeleteVirtualResource(string name)
        {
            string message = string.Format(Translate("CALVOBEX_VirtualDisplaySettingsView_DeleteVirtualResource_Message"), name);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they would like to delete a virtual display.
        /// </summary>
        /// <param name="name">The name of the virtual display to remove.</param>
        public bool ConfirmDeleteVisualDisplay(string name)
        {
            string message = string.Format(Translate("CALVOBEX_VirtualDisplaySettingsView_DeleteVirtualDisplay_Message"), name);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Asks the user if they would like to overwrite a layout.
        /// </summary>
        /// <param name="layoutName">The name of the layout to overwrite.</param>
        public bool ConfirmOverwriteLayout(string layoutName)
        {
            string message = string.Format(Translate("CALVOBEX_ConfirmOverwriteLayout_Message"), layoutName);

            return AskOkayCancelConfirmation("Confirm_Title", message, MessageBoxImage.Question);
        }

        /// <summary>
        /// Shows the custom statements UI.
        /// </summary>
        public void ShowCustomStatementsUI()
        {
            // This service is passed to the view model as its prompt service. That lets the custom
            // statements window call the confirm-delete and confirm-overwrite methods of this
            // class, and open the resource and definition windows.
            CustomStatementsViewModel viewModel = new CustomStatementsViewModel(languageService, logService, notificationService, this,
                statementRegistry, statementResourceManager, customStatementDefinitionManager);

            CustomStatementsView view = new CustomStatementsView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 400,
                Width = 650,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_CustomStatementsView_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            viewModel.Close = new Action(delegate
            {
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the custom resource UI.
        /// </summary>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        /// <param name="statementResource">The statement resource.</param>
        public bool ShowCustomResourceUI(bool isNew, StatementResource statementResource)
        {
            // The isNew flag and the resource object go straight to the view model. This method
            // only reports whether the user accepted, so any edits made to statementResource
            // happen in the view model.
            CustomResourceViewModel viewModel = new CustomResourceViewModel(languageService, logService, this, protectionService, statementResource, isNew);
            CustomResourceView view = new CustomResourceView(languageService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 500,
                Width = 650,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_CustomResourceView_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            // The result defaults to false, so closing the window without the view model's
            // callback counts as a cancel.
            bool canContinue = false;
            viewModel.Close = new Action<bool>(delegate (bool accept)
            {
                canContinue = accept;
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();

            return canContinue;
        }

        /// <summary>
        /// Shows the custom statement definition UI.
        /// </summary>
        /// <param name="isNew">if set to <c>true</c> [is new].</param>
        /// <param name="statementDefinition">The statement definition.</param>
        public bool ShowCustomStatementDefinitionUI(bool isNew, CustomStatementDefinition statementDefinition)
        {
            CustomStatementDefinitionViewModel viewModel = new CustomStatementDefinitionViewModel(languageService, logService,
                statementRegistry, statementDefinition, isNew);
            CustomStatementDefinitionView view = new CustomStatementDefinitionView(languageService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 400,
                Width = 750,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_CustomStatementDefinitionView_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            // As with the resource window, a title-bar close leaves this false. Only an explicit
            // accept from the view model returns true.
            bool canContinue = false;
            viewModel.Close = new Action<bool>(delegate (bool accept)
            {
                canContinue = accept;
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();

            return canContinue;
        }

        /// <summary>
        /// Shows the license display.
        /// </summary>
        public void ShowLicenseDisplay()
        {
            // This service is passed to the license view model as its prompt service, which lets
            // the license window open the transfer and uninstall-key dialogs defined here.
            LicenseViewModel viewModel = new LicenseViewModel(languageService, logService, applicationLicenseService, this, notificationService);

            LicenseView view = new LicenseView();
            view.DataContext = viewModel;

            Window window = new Window()
            {
                Content = view,

                Height = 195,
                Width = 450,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("CALVOBEX_LicenseView_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            viewModel.Close = new Action(delegate
            {
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the un install key display.
        /// </summary>
        /// <param name="key">The key.</param>
        public void ShowUnInstallKeyDisplay(string key)
        {
            // The key is handed to the view model as given. This method only shows the window and
            // disposes the view model afterwards, and returns nothing to the caller.
            UnInstallViewModel viewModel = new UnInstallViewModel(languageService, logService, key);

            UnInstallView view = new UnInstallView();
            view.DataContext = viewModel;

            Window window = new Window()
            {
                Content = view,

                Height = 190,
                Width = 450,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                Title = languageService.GetLanguageText("CALVOBEX_LicenseView_UninstallKey"),

                Owner = WindowUtils.GetActiveWindow()
            };
            viewModel.Close = new Action(delegate
            {
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the load layout selection UI.
        /// </summary>
        /// <param name="name">The name.</param>
        public bool ShowLoadLayoutSelectionUI(out string name)
        {
            // Load and delete both pass false, so neither offers a new layout. Only save passes
            // true. Load and delete differ only in the title key.
            return ShowLayoutSelectionUI(false, "CALVOBEX_ShowLoadLayoutSelectionUI_Title", out name);
        }

        /// <summary>
        /// Shows the delete layout selection UI.
        /// </summary>
        /// <param name="name">The name.</param>
        public bool ShowDeleteLayoutSelectionUI(out string name)
        {
            return ShowLayoutSelectionUI(false, "CALVOBEX_ShowDeleteLayoutSelectionUI_Title", out name);
        }

        /// <summary>
        /// Shows the save layout selection UI.
        /// </summary>
        /// <param name="name">The name.</param>
        public bool ShowSaveLayoutSelectionUI(out string name)
        {
            return ShowLayoutSelectionUI(true, "CALVOBEX_ShowSaveLayoutSelectionUI_Title", out name);
        }

        /// <summary>
        /// Shows the edit visual resource UI.
        /// </summary>
        /// <param name="visualResource">The visual resource.</param>
        public bool ShowEditVisualResourceUI(VisualResource visualResource)
        {
            // The view model receives the resource manager, but this method itself writes only
            // Category and FriendlyName back to the resource.
            EditVisualResourceViewModel viewModel = new EditVisualResourceViewModel(languageService, logService, visualResourceManager);
            // The view model starts from copies of the resource's current values. The resource
            // itself is changed only at the end, and only when the user accepts.
            viewModel.Category = visualResource.Category;
            viewModel.FriendlyName = visualResource.FriendlyName;

            EditVisualResourceView view = new EditVisualResourceView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 160,
                Width = 400,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_EditVisualResourceViewModel_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            // Edits are collected into locals inside the callback and written to visualResource
            // only after the dialog has closed. A cancel, or closing from the title bar, leaves
            // the passed resource unchanged even if the view model's fields were edited.
            bool selectionMade = false;
            string selectedCategory = string.Empty;
            string selectedFriendlyName = string.Empty;
            viewModel.SelectionMode = new Action<bool>(delegate (bool accept)
            {
                selectionMade = accept;
                if (accept)
                {
                    selectedCategory = viewModel.Category;
                    selectedFriendlyName = viewModel.FriendlyName;
                }

                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();

            // Category and FriendlyName are replaced together, so the resource never ends up with
            // one field edited and the other not.
            if (selectionMade)
            {
                visualResource.Category = selectedCategory;
                visualResource.FriendlyName = selectedFriendlyName;
            }

            return selectionMade;
        }

        /// <summary>
        /// Shows the default robot configuration UI.
        /// </summary>
        public void ShowDefaultRobotConfigurationUI()
        {
            DefaultRobotConfigurationViewModel viewModel = new DefaultRobotConfigurationViewModel(
                languageService, logService, kinematicService, robotDescriptorContext, visualResourceManager);

            // The default robot configuration is editable only while the connection manager
            // reports no connection. The flag is set once, before the window opens, so a
            // connection change while the window is open is not reflected.
            viewModel.Properties.CanChangeDefaultRobotConfiguration = !connectionManager.IsConnected;

            DefaultRobotConfigurationView view = new DefaultRobotConfigurationView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 400,
                Width = 475,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_ShowDefaultRobotConfiguration_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            // This view model names its close callback OnClose, unlike the Close and SelectionMode
            // callbacks used elsewhere. Any change to the view model's contract must keep this
            // assignment in step.
            viewModel.OnClose = new Action(delegate
            {
                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();
        }

        /// <summary>
        /// Shows the import cad UI.
        /// </summary>
        /// <param name="cadFile">The selected source CAD file.</param>
        /// <param name="convertedFiles">The converted files.</param>
        /// <param name="originOffset">The origin offset.</param>
        /// <param name="thumbnailImage">The thumbnail image.</param>
        /// <param name="friendlyName">The friendly name.</param>
        /// <param name="category">The category.</param>
        public bool ShowCadImportUI(out string cadFile, out string[] convertedFiles, out GplTransform originOffset, out string thumbnailImage, out string friendlyName, out string category)
        {
            // Out parameters must be assigned before any return. These defaults are what the
            // caller receives when the user cancels: empty strings, an empty array rather than
            // null, and the identity transform.
            cadFile = string.Empty;
            convertedFiles = new string[0];
            originOffset = GplTransform.Identity;
            thumbnailImage = string.Empty;
            friendlyName = string.Empty;
            category = string.Empty;

            // This service is passed in as the prompt service, so the import window can raise its
            // own confirmations and messages through the same owner handling.
            CadImportViewModel viewModel = new CadImportViewModel(languageService, logService, notificationService, this,
                visualizerContext.WavefrontFileManager, cadImportService, visualResourceManager);

            CadImportView view = new CadImportView(notificationService);
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 600,
                Width = 800,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText("CALVOBEX_ImportCadView_Title"),

                Owner = WindowUtils.GetActiveWindow()
            };
            bool selectionMade = false;
            string selectedInputFile = string.Empty;
            // This starts as null rather than an empty array. That is harmless because it reaches
            // convertedFiles only when accept is true, and then it is overwritten from
            // ConvertedFileNames.
            string[] selectedOutputFiles = null;
            GplTransform selectedOffset = GplTransform.Identity;
            string selectedThumbnailImage = string.Empty;
            string selectedFriendlyName = string.Empty;
            string selectedCategory = string.Empty;
            // All six values are read from the view model at the moment of acceptance, before
            // Close. The later Dispose therefore cannot affect what the caller gets back.
            viewModel.Close = new Action<bool>(delegate (bool accept)
            {
                selectionMade = accept;

                if (accept)
                {
                    selectedInputFile = viewModel.SourceFileName;
                    selectedOutputFiles = viewModel.ConvertedFileNames;
                    selectedOffset = viewModel.Position;
                    selectedThumbnailImage = viewModel.ThumbnailImage;
                    selectedFriendlyName = viewModel.FriendlyName;
                    selectedCategory = viewModel.SelectedCategory;
                }

                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();

            // The out parameters receive the selection only on acceptance. Otherwise they keep the
            // defaults assigned at the top of the method.
            if (selectionMade)
            {
                cadFile = selectedInputFile;
                convertedFiles = selectedOutputFiles;
                originOffset = selectedOffset;
                thumbnailImage = selectedThumbnailImage;
                friendlyName = selectedFriendlyName;
                category = selectedCategory;
            }

            return selectionMade;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the layout selection UI.
        /// </summary>
        /// <param name="addNew"><see langword="true" /> to show the new option; otherwise, <see langword="false" />.</param>
        /// <param name="titleKey">The title key.</param>
        /// <param name="name">The layout selected.</param>
        private bool ShowLayoutSelectionUI(bool addNew, string titleKey, out string name)
        {
            // This is assigned first to satisfy the out rule. A cancel or a title-bar close
            // returns an empty name with false.
            name = string.Empty;

            LayoutDataViewModel viewModel = new LayoutDataViewModel(languageService, logService, layoutManager);
            viewModel.AllowNewLayout = addNew;

            LayoutDataView view = new LayoutDataView();
            view.DataContext = viewModel;

            DisplayWindow window = new DisplayWindow()
            {
                Content = view,
                Height = 250,
                Width = 275,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = languageService.GetLanguageText(titleKey),

                Owner = WindowUtils.GetActiveWindow()
            };
            bool selectionMade = false;
            string selectedName = string.Empty;
            viewModel.SelectionMode = new Action<bool>(delegate (bool accept)
            {
                selectionMade = accept;
                if (accept)
                {
                    // The same flag that enables the new-layout option also decides which field is
                    // read. Save returns the typed NewName, while load and delete return the
                    // chosen layout's name.
                    if (addNew)
                    {
                        selectedName = viewModel.NewName;
                    }
                    else
                    {
                        // With nothing selected, the null-conditional yields null. selectedName
                        // can then be null while the method still returns true, so callers of the
                        // load and delete variants should check the name.
                        selectedName = viewModel.SelectedLayout?.LayoutName;
                    }
                }

                window.Close();
            });

            window.ShowDialog();
            viewModel.Dispose();

            if (selectionMade)
            {
                name = selectedName;
            }

            return selectionMade;
        }

        #endregion
    }
}
