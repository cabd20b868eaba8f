using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.About;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using Ralvenia.Wpf.Common.General.ViewModels.ObjectBrowser;
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.General.ViewModels
{
    /// <summary>
    /// View model shared by the general windows. It gathers license text, find/replace state,
    /// registered save commands, find providers and the general command set, and it passes itself
    /// into GeneralCommands.
    /// </summary>
    public class GeneralContext: ViewModelBase, IWorkingSource, INotifyPropertyChanged
    {
        private readonly IApplicationLicenseService applicationLicenseService;
        private readonly IWorkingSource workSource;
        private readonly FileManager fileManager;
        private readonly ProjectManager projectManager;
        private readonly VisualResourceManager visualResourceManager;
        /// <summary>
        /// Guards both registration lists. Readers get a copied array, so they can enumerate while
        /// later registrations proceed.
        /// </summary>
        private readonly object lockObject;
        private readonly List<CommandBase> saveCommands;
        private readonly List<IFindProvider> findProviders;
        private readonly FindReplaceSettings findReplaceSettings;
        private readonly CurrentFindResults findResults;
        /// <summary>
        /// Holds translated display text, rebuilt only by UpdateLicenseState.
        /// </summary>
        private string licenseState;
        private VisualResource selectedResource;

        public string LicenseState
        {
            get => this.licenseState;

            set => this.UpdateValue(value, ref this.licenseState, nameof(LicenseState));
        }

        /// <summary>
        /// Indicates if the application is licensed
        /// </summary>
        public bool IsLicensed => this.applicationLicenseService.IsLicensed;

        /// <summary>
        /// Indicates if the application license is a trial license
        /// </summary>
        public bool IsTrialLicense => this.applicationLicenseService.IsTrialLicense;

        /// <summary>
        /// Indicates if the application is not licensed
        /// </summary>
        public bool IsNotLicensed => !this.IsLicensed;

        /// <summary>
        /// Callback raised when a file viewer is requested to be opened
        /// </summary>
        public Action<FileDocumentData> OpenFileViewer { get; set; }

        /// <summary>
        /// Callback raised when find result should be navigated to
        /// </summary>
        public Action<FindResultBase> NavigateToFindResult { get; set; }

        /// <summary>
        /// Callback raised when find result should be replaced
        /// </summary>
        public Action<FindResultBase, string> ReplaceFindResult { get; set; }

        /// <summary>
        /// Indicates if the application is running
        /// </summary>
        public bool IsRunning =>
            this.fileManager.IsBackgroundExecuting ||
            Commands.FindCommand.IsRunning ||
            Commands.FindAllCommand.IsRunning ||
            Commands.ReplaceCommand.IsRunning ||
            Commands.ReplaceAllCommand.IsRunning ||
            Commands.GenerateStaticPickAndPlaceApplicationSampleCommand.IsRunning ||
            Commands.GenerateDualStereoPickAndPlaceApplicationSampleCommand.IsRunning;

        /// <summary>
        /// Indicates if the application is not running
        /// </summary>
        public bool IsNotRunning => !this.IsRunning;

        /// <summary>
        /// Callback raised to create new layout data
        /// </summary>
        public Func<LayoutData> LayoutFactory { get; set; }

        /// <summary>
        /// Gets the statement browser view model
        /// </summary>
        public StatementBrowserViewModel StatementBrowser { get; private set; }

        /// <summary>
        /// Gets the gpl object browser view model
        /// </summary>
        public GplObjectBrowserViewModel ObjectBrowser { get; private set; }

        /// <summary>
        /// Gets the visual resource manager
        /// </summary>
        public VisualResourceManager VisualResourceManager => this.visualResourceManager;

        /// <summary>
        /// Gets/sets the selected resource
        /// </summary>
        public VisualResource SelectedResource
        {
            get => this.selectedResource;

            set
            {
                // Command states are refreshed only when UpdateValue reports a change, because
                // commands may depend on the selected resource.
                if (this.UpdateValue(value, ref this.selectedResource, nameof(SelectedResource)))
                {
                    this.Commands.UpdateCommandStates();
                }
            }
        }

        /// <summary>
        /// Gets the file manager
        /// </summary>
        public FileManager FileManager => this.fileManager;

        /// <summary>
        /// Gets the find replace settings
        /// </summary>
        public FindReplaceSettings FindReplaceSettings => this.findReplaceSettings;

        /// <summary>
        /// Gets the current find results
        /// </summary>
        public CurrentFindResults FindResults => this.findResults;

        /// <summary>
        /// Gets application save commands
        /// </summary>
        public CommandBase[] SaveCommands
        {
            get
            {
                lock (this.lockObject)
                {
                    // A snapshot copy: callers never see, or disturb, the live list.
                    return this.saveCommands.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets all find providers
        /// </summary>
        public IFindProvider[] FindProviders
        {
            get
            {
                lock (this.lockObject)
                {
                    // A snapshot copy, as for SaveCommands.
                    return this.findProviders.ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the active code commands
        /// </summary>
        public GeneralCommands Commands { get; private set; }

        /// <summary>
        /// Creates a new general context
        /// </summary>
        /// <param name="languageService">Language service</param>
        /// <param name="logService">Log service</param>
        /// <param name="generalPromptService">Prompt service</param>
        /// <param name="statementRegistry">Registry of available statements</param>
        /// <param name="helpService">Help service</param>
        /// <param name="applicationLicenseService">Application license service</param>
        /// <param name="applicationSampleBuilder">Application sample builder</param>
        /// <param name="aboutService">About service</param>
        /// <param name="layoutManager">Layout manager service</param>
        /// <param name="workSource">Work source</param>
        /// <param name="visualizerContext">Visualizer context</param>
        /// <param name="fileManager">File manager</param>
        /// <param name="projectManager">Project manager</param>
        /// <param name="visualResourceManager">Visual resource manager</param>
        /// <param name="openFileViewer">Callback to open file viewer</param>
        /// <param name="navigateToFindResult">Callback to navigate to find result</param>
        /// <param name="replaceFindResult">Callback to replace find result</param>
        public GeneralContext(
            ILanguageService languageService,
            ILogService logService,
            IGeneralPromptService generalPromptService,
            IStatementRegistry statementRegistry,
            IHelpService helpService,
            IApplicationLicenseService applicationLicenseService,
            IApplicationSampleBuilder applicationSampleBuilder,
            IAboutService aboutService,
            ILayoutManager layoutManager,
            IWorkingSource workSource,
            IVisualizerContext visualizerContext,
            FileManager fileManager,
            ProjectManager projectManager,
            VisualResourceManager visualResourceManager,
            Action<FileDocumentData> openFileViewer,
            Action<FindResultBase> navigateToFindResult,
            Action<FindResultBase, string> replaceFindResult)
            : base(languageService, logService)
        {
            // The three callbacks are settable properties, so the host may replace them after
            // construction.
            this.applicationLicenseService = applicationLicenseService;
            this.workSource = workSource;
            this.fileManager = fileManager;
            this.projectManager = projectManager;
            this.visualResourceManager = visualResourceManager;
            this.OpenFileViewer = openFileViewer;
            this.NavigateToFindResult = navigateToFindResult;
            this.ReplaceFindResult = replaceFindResult;
            this.ObjectBrowser = new GplObjectBrowserViewModel(languageService, logService, helpService);
            this.StatementBrowser = new StatementBrowserViewModel(languageService, logService, statementRegistry);
            this.lockObject = new object();
            this.saveCommands = new List<CommandBase>();
            this.findProviders = new List<IFindProvider>();
            this.findResults = new CurrentFindResults();
            this.findReplaceSettings = new FindReplaceSettings();
            // Commands is still null until the next statement and Settings_PropertyChanged
            // dereferences it, so the settings must not change before then.
            this.findReplaceSettings.PropertyChanged += this.Settings_PropertyChanged;
            this.Commands = new GeneralCommands(
                languageService,
                logService,
                generalPromptService,
                aboutService,
                helpService,
                layoutManager,
                workSource,
                applicationLicenseService,
                applicationSampleBuilder,
                fileManager,
                projectManager,
                visualResourceManager,
                this);

            // Command errors go through the same error path as manager errors.
            this.Commands.ErrorDetected += ex => this.OnErrorDetected(ex);
            // These six commands are exactly the ones IsRunning combines. A command added to
            // IsRunning must also be subscribed here, or views bound to IsRunning are never
            // notified.
            this.Commands.FindCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            this.Commands.FindAllCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            this.Commands.ReplaceCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            this.Commands.ReplaceAllCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            this.Commands.GenerateStaticPickAndPlaceApplicationSampleCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            this.Commands.GenerateDualStereoPickAndPlaceApplicationSampleCommand.PropertyChanged += this.BackgroundCommand_PropertyChanged;
            // This needs Commands to exist, since it refreshes command states. It runs
            // synchronously, so LicenseState is set before the constructor returns.
            this.UpdateLicenseState();
            // Subscribed only after Commands exists, because both handlers end up calling
            // Commands.UpdateCommandStates.
            this.applicationLicenseService.PropertyChanged += this.ApplicationLicenseService_PropertyChanged;
            this.workSource.PropertyChanged += this.WorkSource_PropertyChanged;
            // Runs last, once every handler it can trigger has its dependencies in place.
            this.ChangeManagerState(true);
        }

        /// <summary>
        /// Registers an application save command
        /// </summary>
        /// <param name="command">Command</param>
        public void RegisterApplicationSaveCommand(CommandBase command)
        {
            lock (this.lockObject)
            {
                // No duplicate check: registering the same command twice lists it twice.
                this.saveCommands.Add(command);
            }
        }

        /// <summary>
        /// Registers a find provider
        /// </summary>
        /// <param name="findProvider">Find provider</param>
        public void RegisterFindProvider(IFindProvider findProvider)
        {
            lock (this.lockObject)
            {
                // No duplicate check: a provider registered twice appears twice in FindProviders.
                this.findProviders.Add(findProvider);
            }
        }

        /// <summary>
        /// Called when help context is updated
        /// </summary>
        public void OnHelpContextUpdated()
        {
            // Some commands depend on the help context, so their enabled state is recomputed.
            this.Commands.UpdateCommandStates();
        }

        /// <summary>
        /// Updates current find results
        /// </summary>
        /// <param name="results">Results</param>
        public void UpdateFindResults(FindResultBase[] results)
        {
            // The update is deferred through BeginInvoke and the closure captures the array
            // itself. The caller must not change the array after passing it in.
            Action a = () => { this.FindResults.Update(results); };
            this.BeginInvoke(a);
        }

        /// <summary>
        /// Enables/disables the manager state
        /// </summary>
        /// <param name="enable">True to enable the manager, false to disable the manager</param>
        private void ChangeManagerState(bool enable)
        {
            // Enable and disable mirror each other. Handlers are attached before Enable, so
            // notifications raised while enabling are seen. They are detached before Disable, so
            // nothing raised while disabling reaches this context.
            if (enable)
            {
                this.fileManager.PropertyChanged += this.Manager_PropertyChanged;
                this.fileManager.ErrorDetected += this.Manager_ErrorDetected;
                this.fileManager.Enable();

                this.visualResourceManager.PropertyChanged += this.VisualResourceManager_PropertyChanged;
                this.visualResourceManager.ErrorDetected += this.Manager_ErrorDetected;
                this.visualResourceManager.Enable();
            }
            else
            {
                this.fileManager.PropertyChanged -= this.Manager_PropertyChanged;
                this.fileManager.ErrorDetected -= this.Manager_ErrorDetected;
                this.fileManager.Disable();

                this.visualResourceManager.PropertyChanged -= this.VisualResourceManager_PropertyChanged;
                this.visualResourceManager.ErrorDetected -= this.Manager_ErrorDetected;
                this.visualResourceManager.Disable();
            }
        }

        /// <summary>
        /// Called when a manager has detected an error
        /// </summary>
        /// <param name="ex">Detected error</param>
        private void Manager_ErrorDetected(Exception ex)
        {
            this.OnErrorDetected(ex);
        }

        /// <summary>
        /// Updates state
        /// </summary>
        /// <param name="propertyName">Updated property</param>
        private void UpdateState(string propertyName)
        {
            // Manager property names are re-raised unchanged on this context, so bindings use the
            // manager's property names.
            this.OnPropertyChanged(propertyName);

            // IsRunning and IsNotRunning are computed and have no setter to raise them. A change
            // in IsBackgroundExecuting or in a command's IsRunning must therefore announce both here.
            if (propertyName == nameof(FileManager.IsBackgroundExecuting) || propertyName == nameof(IsRunning))
            {
                this.OnPropertyChanged(nameof(IsRunning));
                this.OnPropertyChanged(nameof(IsNotRunning));
            }

            // Every forwarded state change ends with a full command refresh.
            this.Commands.UpdateCommandStates();
        }

        /// <summary>
        /// Called when manager property has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Manager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Deferred through BeginInvoke, so UpdateState runs after the manager's event has
            // returned. The property name is captured from the event arguments.
            this.BeginInvoke(() => this.UpdateState(e.PropertyName));
        }

        /// <summary>
        /// Called when visual resource manager property has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void VisualResourceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only AvailableResources is forwarded. Other visual resource manager changes neither
            // re-raise properties nor refresh commands.
            if (e.PropertyName == nameof(VisualResourceManager.AvailableResources))
            {
                this.BeginInvoke(() => this.UpdateState(e.PropertyName));
            }
        }

        /// <summary>
        /// Update license state
        /// </summary>
        private void UpdateLicenseState()
        {
            // There are three mutually exclusive texts: trial, full license and none. A trial
            // counts as licensed, so IsLicensed is tested first.
            if (this.applicationLicenseService.IsLicensed)
            {
                if (this.applicationLicenseService.IsTrialLicense)
                {
                    // The translated trial text is a format string that receives the days left as
                    // argument 0. With 14 days left, 14 is inserted there.
                    this.LicenseState = string.Format(
                        this.Translate("CALVOBEX_MainWindow_TrialLicenseDetected"),
                        this.applicationLicenseService.DaysLeftInTrialLicense);
                }
                else
                {
                    this.LicenseState = this.Translate("CALVOBEX_MainWindow_LicenseDetected");
                }
            }
            else
            {
                this.LicenseState = this.Translate("CALVOBEX_MainWindow_NoLicenseDetected");
            }

            // IsLicensed, IsNotLicensed and IsTrialLicense read the service directly, so they are
            // announced explicitly whenever the text is rebuilt.
            this.OnPropertyChanged(nameof(this.IsLicensed));
            this.OnPropertyChanged(nameof(this.IsNotLicensed));
            this.OnPropertyChanged(nameof(this.IsTrialLicense));

            // Commands might have to be refreshed
            this.Commands.UpdateCommandStates();
        }

        /// <summary>
        /// Called when application license service property has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ApplicationLicenseService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any license service property change rebuilds the entire license state rather than
            // just the changed part.
            this.BeginInvoke(() => this.UpdateLicenseState());
        }

        /// <summary>
        /// Called when work source property has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void WorkSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any work source property change, whatever its name, triggers a deferred command
            // refresh.
            Action a = () => { this.Commands.UpdateCommandStates(); };
            this.BeginInvoke(a);
        }

        /// <summary>
        /// Called when find settings have been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other handlers, this one refreshes synchronously on the thread that
            // changed the settings.
            this.Commands.UpdateCommandStates();
        }

        /// <summary>
        /// Called when background command property has been changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void BackgroundCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning is of interest. It is forwarded under the same name, which also
            // matches this context's own IsRunning property.
            if (e.PropertyName == nameof(IsRunning))
            {
                this.BeginInvoke(() => this.UpdateState(e.PropertyName));
            }
        }

        /// <summary>
        /// Called to dispose this instance
        /// </summary>
        /// <param name="disposing">Indicates disposing call</param>
        protected override void Dispose(bool disposing)
        {
            // Undoes the subscriptions made at the end of the constructor, whatever the value of
            // disposing.
            this.applicationLicenseService.PropertyChanged -= this.ApplicationLicenseService_PropertyChanged;
            this.workSource.PropertyChanged -= this.WorkSource_PropertyChanged;
            this.ChangeManagerState(false);
            base.Dispose(disposing);
        }
    }
}
