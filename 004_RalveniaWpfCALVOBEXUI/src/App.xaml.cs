/*
 * Builds every service and manager by hand into one service collection at startup, then creates
 * the main view model and window from that collection; on exit it saves repository links and
 * closes vision connections. OnStartup wraps HandleStartup, so any startup exception becomes an
 * error dialog followed by a shutdown. HandleStartup runs a fixed sequence of Initialize methods,
 * and each one registers instances that later ones resolve, so their order matters. The sequence
 * is: logging and language, command-line handling, language files, the statement registry, core
 * services, managers, prompt services, the vision file connection and application samples. The
 * private folder helpers build paths under the user's Documents and roaming AppData folders and
 * create the folders when absent. Repository aliases and locations are kept in the settings
 * service as a count plus numbered keys, read back at startup and rewritten at exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using ActiproSoftware.Products;
using Ralvenia.Common.Code.DataTypes.Sequence.Defaults;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Statements;
using Ralvenia.Common.Code.Statements.Custom;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Code.Statements.Standard;
using Ralvenia.Common.Communication;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Dialog;
using Ralvenia.Common.Communication.Managers.Discovery;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Monitoring;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Communication.Protocols.TCS;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.CommandLine;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.License;
using Ralvenia.Common.Core.License.Encoding;
using Ralvenia.Common.Core.License.Network;
using Ralvenia.Common.Core.License.Storage;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Services;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers;
using Ralvenia.Wpf.Common.Resources.Applications;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.About;
using Ralvenia.Wpf.Common.Resources.Services.CAD;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Discovery;
using Ralvenia.Wpf.Common.Resources.Services.Drivers;
using Ralvenia.Wpf.Common.Resources.Services.Gpl;
using Ralvenia.Wpf.Common.Resources.Services.Help;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Localizer;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.StatementDefaults;
using Ralvenia.Wpf.Common.Resources.Services.StereoRobotInfo;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers;
using Ralvenia.Wpf.CALVOBEX.UI.Views;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace Ralvenia.Wpf.CALVOBEX.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region - Members -

        /// <summary>The main window view for the application.</summary>
        private MainWindow mainWindowView;

        /// <summary>The main window view model for the application.</summary>
        private MainDeveloperViewModel mainWindowViewModel;

        /// <summary>The service collection provided to all dependencies.</summary>
        private IServiceCollection serviceCollection;

        /// <summary>The settings service.</summary>
        private ISettingsService settingsService;

        /// <summary>The event log writer instance.</summary>
        private EventLogWriter eventLogWriter;

        #endregion

        #region - Application Startup -

        /// <summary>Attaches a console for the current running process.</summary>
        /// <param name="processID">The process to bind a console to.</param>
        /// <returns>True if successful. Otherwise, false.</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool AttachConsole(int processID);

        /// <summary>Raises the <see cref="E:System.Windows.Application.Startup"/> event.</summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs"/> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Any exception thrown while building services, the view model or the window ends up
            // here, so a failure anywhere in HandleStartup produces one dialog instead of an
            // unhandled crash.
            try
            {
                HandleStartup(e);
            }
            catch (Exception ex)
            {
                // When an exception wraps another, only the inner one's message is shown; with
                // deeper nesting, only the first inner level is reported and the outer message is
                // dropped.
                string message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;

                MessageBox.Show(
                    "An error occurred during startup: " + message,
                    "Startup Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                // Shutdown ends the application after the dialog and still raises Exit, so OnExit
                // runs even after a failed start. That is why OnExit's steps tolerate a partly
                // built collection and a null view model.
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Builds the whole object graph in a fixed order, because each Initialize step resolves
        /// instances that earlier steps registered. Moving a step ahead of its dependencies would
        /// make it ask the collection for a type that has not been registered yet.
        /// </summary>
        private void HandleStartup(StartupEventArgs e)
        {
            //Register Activpro license
            RegisterActiproLicense();

            //Setup the service management
            serviceCollection = new ServiceCollection();

            //For our own logger initialize the language/services first to catch any errors
            this.InitializeLanguageService(serviceCollection);

            //Process the command line argument
            if (!this.ProcessCommandLineArguments(serviceCollection, e.Args))
            {
                // A false result means there were parse errors or help was requested.
                // Environment.Exit ends the process at once with exit code 0, so no window is
                // created and none of the later initialization runs.
                Environment.Exit(0);
                return;
            }

            //Load the language resources
            this.LoadLanguageResources(serviceCollection);

            //Perform the remaining service initialization
            this.InitializeStatementRegistry(serviceCollection);
            // InitializeServices must follow InitializeStatementRegistry, because the default
            // project generator and the statement default initializer resolve IStatementRegistry.
            // It also registers ISettingsService, which the settingsService field below reads
            // back.
            this.InitializeServices(serviceCollection);
            // Managers come after services because they resolve ControllerHelper, IJogDriver,
            // ITrajectoryGenerator, IRobotDescriptorContext and ProjectManager, all registered by
            // InitializeServices.
            this.InitializeManagers(serviceCollection);
            // The prompt services need ConnectionManager, JogToManager, DataLogManager,
            // IOControlManager and ISelectedRobotService, which only InitializeManagers registers.
            this.InitializePromptService(serviceCollection);
            // Adds the vision connection to the FileManager that InitializeManagers registered, so
            // this call must run after it.
            InitializeVisionFileManager(serviceCollection);
            // The sample builder resolves SequenceDataManager, JogControlManager, JogToManager and
            // IRobotVisionCalibrationService from the earlier steps, so it is built last.
            this.InitializeApplicationSamples(serviceCollection);

            //Resolve the required services
            ILogService logService = serviceCollection.Resolve<ILogService>();

            //Update the dispatcher extensions with the log service
            DispatcherExtensions.LogService = logService;
            ILogSource logApp = logService.GetLogSource("App");
            // Stored in a field because RestoreProjectManagerLocations,
            // SaveProjectManagerLocations and the window construction all use it. It must be
            // assigned before RestoreProjectManagerLocations runs, since that method reads the
            // field rather than resolving the service.
            settingsService = serviceCollection.Resolve<ISettingsService>();

            //try to connect all locations by last used path
            try
            {
                // A failure while re-linking saved repositories is swallowed so startup continues.
                // Because the whole loop sits inside this one try, an exception on one entry also
                // stops the remaining entries from being linked.
                this.RestoreProjectManagerLocations();
            }
            catch { }

            //Start the application
            base.OnStartup(e);

            //Create the main view model instance
            this.mainWindowViewModel = new MainDeveloperViewModel(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<IKinematicService>(),
                serviceCollection.Resolve<ITrajectoryGenerator>(),
                serviceCollection.Resolve<IGplNameService>(),
                serviceCollection.Resolve<IGeneralPromptService>(),
                serviceCollection.Resolve<IGDSPromptService>(),
                serviceCollection.Resolve<IGDSDefaultProjectGenerator>(),
                serviceCollection.Resolve<IProtectionService>(),
                serviceCollection.Resolve<IApplicationLicenseService>(),
                serviceCollection.Resolve<IApplicationSampleBuilder>(),
                settingsService,
                serviceCollection.Resolve<INotificationService>(),
                serviceCollection.Resolve<IUINotifier>(),
                serviceCollection.Resolve<IVisionEngineClientService>(),
                serviceCollection.Resolve<IDataLogDisplaySettingsService>(),
                serviceCollection.Resolve<IVisionPromptService>(),
                serviceCollection.Resolve<IResultConverterFactory>(),
                serviceCollection.Resolve<IHelpService>(),
                serviceCollection.Resolve<IAboutService>(),
                serviceCollection.Resolve<IProjectCompilationHelper>(),
                serviceCollection.Resolve<IProjectManagerCompilationHelper>(),
                serviceCollection.Resolve<IStatementRegistry>(),
                serviceCollection.Resolve<IStatementResourceManager>(),
                serviceCollection.Resolve<ICustomStatementDefinitionManager>(),
                serviceCollection.Resolve<IStatementDefaultService>(),
                serviceCollection.Resolve<IClipboardService>(),
                serviceCollection.Resolve<ISelectedRobotService>(),
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<ILayoutManager>(),
                serviceCollection.Resolve<IModuleResourceFileHelper>(),
                serviceCollection.Resolve<IGplFormatter>(),
                serviceCollection.Resolve<IVisualizerContext>(),
                serviceCollection.Resolve<TCSManager>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<ConnectionManager>(),
                serviceCollection.Resolve<ProjectManager>(),
                serviceCollection.Resolve<GpoDataManager>(),
                serviceCollection.Resolve<GplProgramFileManager>(),
                serviceCollection.Resolve<SequenceDataManager>(),
                serviceCollection.Resolve<VisualDisplayDataManager>(),
                serviceCollection.Resolve<ExecutionManager>(),
                serviceCollection.Resolve<OutputManager>(),
                serviceCollection.Resolve<DialogManager>(),
                serviceCollection.Resolve<UserConsoleManager>(),
                serviceCollection.Resolve<JogControlManager>(),
                serviceCollection.Resolve<JogToManager>(),
                serviceCollection.Resolve<SetToolManager>(),
                serviceCollection.Resolve<IOControlManager>(),
                serviceCollection.Resolve<FileManager>(),
                serviceCollection.Resolve<MonitoringManager>(),
                serviceCollection.Resolve<VisualResourceManager>(),
                serviceCollection.Resolve<IDefaultRobotVisualizerStateManager>(),
                serviceCollection.Resolve<IGplProjectVisualizerStateManager>(),
                serviceCollection.Resolve<DataLogManager>());

            //Create main window
            this.mainWindowView = new MainWindow(settingsService, serviceCollection.Resolve<ILayoutManager>());
            // The view model is set as DataContext before Show, so the window's bindings already
            // have their source when the window first appears.
            this.mainWindowView.DataContext = this.mainWindowViewModel;

            //Insert the version into the title.
            this.SetApplicationTitle();

            //Show the consumer window
            this.mainWindowView.Show();
        }

        /// <summary>
        /// Creates the statement registry and fills it with the standard statements, then builds
        /// the resource manager and the custom-definition manager on top of it and registers all
        /// three. This runs before InitializeServices because several constructors there resolve
        /// IStatementRegistry.
        /// </summary>
        private void InitializeStatementRegistry(IServiceCollection container)
        {
            //Create the instances of the services
            StatementRegistry registry = new StatementRegistry(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>());

            //Initialize the standard tools
            StandardStatementUtils.Initialize(registry);

            //Get the statement archive root folder.
            string statementRoot = GetStatementArchiveFolder();
            // Resources and Statements sit under Documents\Guidance Development Studio\GPL
            // Statements. GetStatementArchiveFolder creates only that root folder, not these two
            // subfolders.
            string resourceFolder = Path.Combine(statementRoot, "Resources");
            string statementFolder = Path.Combine(statementRoot, "Statements");

            //Create services
            StatementResourceManager resourceManager = new StatementResourceManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                registry,
                resourceFolder);

            // Both managers receive the same registry instance, which already holds the standard
            // statements added by StandardStatementUtils.Initialize above.
            CustomStatementDefinitionManager statementManager = new CustomStatementDefinitionManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                registry,
                statementFolder);

            //Register the implementations
            container.Register<IStatementRegistry>(registry);
            container.Register<IStatementResourceManager>(resourceManager);
            container.Register<ICustomStatementDefinitionManager>(statementManager);
        }

        /// <summary>
        /// Called from OnExit. Each disconnect has its own try, so a failure resolving or
        /// disconnecting the vision engine client does not skip the calibration service; errors
        /// from either are discarded without logging.
        /// </summary>
        private void DisconnectVisionHandles()
        {
            // Disconnect the vision engine client.
            try
            {
                serviceCollection.Resolve<IVisionEngineClientService>().Disconnect();
            }
            catch { }

            // Disconnect the robot vision calibration service.
            try
            {
                serviceCollection.Resolve<IRobotVisionCalibrationService>().Disconnect();
            }
            catch { }
        }

        /// <summary>
        /// Runs at normal shutdown and also after the startup error path. It saves repository links
        /// first, then closes the vision connections and disposes the view model, and only then
        /// lets the base class raise Exit.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Wrapped so that any failure while saving repositories, including one caused by
                // startup having failed before ProjectManager or the settings field existed, still
                // lets the vision handles close and the view model be disposed.
                this.SaveProjectManagerLocations();
            }
            catch { }

            this.DisconnectVisionHandles();
            // The null-conditional call covers the case where startup failed before the view model
            // was created.
            this.mainWindowViewModel?.Dispose();
            base.OnExit(e);
        }

        private void SetApplicationTitle()
        {
            this.mainWindowView.Title += ": " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        }

        /// <summary>
        /// Reads the saved repository count and the numbered alias/location pairs from settings and
        /// links each complete pair into the ProjectManager. A missing count defaults to 0, so a
        /// first launch links nothing. Example: with a count of 2, Alias_0 "Cell", Location_0
        /// "D:\Cell" and an empty Alias_1, only "Cell" is linked, and index 1 is skipped without
        /// affecting any other index.
        /// </summary>
        private void RestoreProjectManagerLocations()
        {
            //Resolve the required dependencies
            ProjectManager projectManager = serviceCollection.Resolve<ProjectManager>();

            //Determine the number of repositories to add
            int repoCount = settingsService.GetSetting<int>("CALVOBEX_RepositoryCount", 0);

            for (int ii = 0; ii < repoCount; ii++)
            {
                string aliasKey = string.Format("CALVOBEX_Repository_Alias_{0}", ii);
                string locationKey = string.Format("CALVOBEX_Repository_Location_{0}", ii);

                string alias = settingsService.GetSetting<string>(aliasKey, null);
                string loc = settingsService.GetSetting<string>(locationKey, null);

                // Both strings must be non-empty; a pair missing either half is skipped rather
                // than linked.
                if (!string.IsNullOrEmpty(alias) && !string.IsNullOrEmpty(loc))
                {
                    projectManager.LinkLocalRepository(alias, loc);
                }
            }
        }

        /// <summary>
        /// Writes the local, non-fixed repositories back as a count followed by numbered pairs, in
        /// the key format RestoreProjectManagerLocations reads. Indexes are reassigned from 0, so
        /// gaps left by entries skipped at startup disappear.
        /// </summary>
        private void SaveProjectManagerLocations()
        {
            //Resolve the required dependencies
            ProjectManager projectManager = serviceCollection.Resolve<ProjectManager>();

            // Fixed and non-local repositories are excluded. ToArray takes a snapshot, so the
            // count written matches the number of pairs written after it.
            var repos = projectManager.Repositories
                .Where(r => r.Source == ProjectSource.Local)
                .Where(r => !r.IsFixed)
                .ToArray();

            // Only the count limits what is read back. If 3 repositories were saved last time and
            // 1 now, keys _1 and _2 stay in settings, but RestoreProjectManagerLocations never
            // reads them because the count is 1.
            settingsService.UpdateSetting<int>("CALVOBEX_RepositoryCount", repos.Length);

            for (int ii = 0; ii < repos.Length; ii++)
            {
                var repo = repos[ii];

                // These key strings must match the ones built in RestoreProjectManagerLocations
                // exactly, otherwise saved entries are not found on the next launch.
                string aliasKey = string.Format("CALVOBEX_Repository_Alias_{0}", ii);
                string locationKey = string.Format("CALVOBEX_Repository_Location_{0}", ii);

                //Save into the settings service
                settingsService.UpdateSetting(aliasKey, repo.Alias);
                settingsService.UpdateSetting(locationKey, repo.Location);
            }
        }

        /// <summary>
        /// Builds the core services and data managers, registering each one before any later
        /// constructor in this method resolves it; for example, ProjectManager is registered before
        /// GpoDataManager, GplProgramFileManager and the compilation helper. It needs
        /// ILanguageService, ILogService and IStatementRegistry to be present already, and returns
        /// the same container it was given.
        /// </summary>
        private IServiceCollection InitializeServices(IServiceCollection container)
        {
            //Create the instances of the services
            ILogService logService = container.Resolve<ILogService>();
            // The writer is kept in a field, so it stays referenced for the application's
            // lifetime; it is built on the log service created in InitializeLanguageService.
            eventLogWriter = new EventLogWriter(logService, "GuidanceDeveloperStudio");

            //Register the GPL name service
            container.Register<IGplNameService>(new GplNameService());

            //Create the kinematic service
            KinematicService kinematicService = new KinematicService();
            container.Register<IKinematicService>(kinematicService);

            // The license objects are chained: the storage service and the network source feed the
            // encoding service, all three feed the license service, and ApplicationLicenseService
            // then wraps the license service for the application.
            LicenseStorageServiceWindows storageService = new LicenseStorageServiceWindows();
            LicensingNetworkSource networkSource = new LicensingNetworkSource(logService);
            LicenseEncodingService encodingService = new LicenseEncodingService(logService, storageService, networkSource);
            LicenseService licenseService = new LicenseService(logService, storageService, encodingService, networkSource);
            container.Register<ILicenseService>(licenseService);
            container.Register<IApplicationLicenseService>(new ApplicationLicenseService(logService, licenseService));

            //Register the protection service
            container.Register<IProtectionService>(new Ralvenia.Common.Core.Protection.ProtectionService());

            //register settings service
            SettingsService settingService = new SettingsService(
                new SettingsFilePersister(GetSettingsFile()));

            // Settings persist through a file under roaming AppData\GPL Projects\RalveniaGDSUI.
            // The service is registered here, before SerializedRobotDescriptorContext and
            // DataLogManager resolve it, and HandleStartup reads it back into its field after
            // InitializeServices returns.
            container.Register<ISettingsService>(settingService);

            // Add data structure for the required GPL communications
            var gplCom = new Ralvenia.Common.Communication.Protocols.GplComm.Communications();
            // One ControllerHelper wraps the GPL communications object. The project, data, TCS,
            // monitoring, jog and calibration components resolve this single instance, so all of
            // them share the same communications object.
            var commonCom = new ControllerHelper(gplCom);
            container.Register<ControllerHelper>(commonCom);

            NotificationService notificationService = new NotificationService(container.Resolve<ILanguageService>());
            container.Register<INotificationService>(notificationService);

            UINotifier notifier = new UINotifier();
            container.Register<IUINotifier>(notifier);

            //discovery service
            container.Register<GplDiscoveryManager>(new GplDiscoveryManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>()));

            //Vision engine discovery
            PvDiscoveryManager discovery =new PvDiscoveryManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>());

            // The update handler is assigned before registration, so the discovery manager already
            // has it when anything resolves it.
            discovery.UpdateHandler = new VisionServerUpdateHandler(container.Resolve<ILanguageService>());
            container.Register<PvDiscoveryManager>(discovery);

            //Default Project Generator
            var projDefaultGenerator = new CALVOBEXDefaultProjectGenerator(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IGplNameService>(),
                container.Resolve<IStatementRegistry>(),
                container.Resolve<IKinematicService>());

            // One generator instance serves both interfaces: ProjectManager resolves
            // IDefaultProjectGenerator, while the main view model resolves
            // IGDSDefaultProjectGenerator.
            container.Register<IDefaultProjectGenerator>(projDefaultGenerator);
            container.Register<IGDSDefaultProjectGenerator>(projDefaultGenerator);

            //Project manager
            string projectCacheRoot = GetGplProjectCacheFolder();
            // The cache root is a fresh GUID-named folder under roaming AppData\GPL Projects,
            // while the project root is Documents\Guidance Development Studio\GPL Projects. Both
            // folders share the leaf name but have different parents.
            string projectRoot = GetGplProjectFolder();

            ProjectManager projectManager = new ProjectManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IProtectionService>(),
                container.Resolve<IDefaultProjectGenerator>(),
                container.Resolve<ControllerHelper>(),
                projectCacheRoot,
                projectRoot);

            container.Register<ProjectManager>(projectManager);

            //GPO data managers
            GpoDataManager gpoDataManager = new GpoDataManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<ProjectManager>(),
                container.Resolve<ControllerHelper>());

            container.Register<GpoDataManager>(gpoDataManager);

            //GPL program manager
            GplProgramFileManager fileManager = new GplProgramFileManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<ProjectManager>(),
                container.Resolve<ControllerHelper>());

            container.Register<GplProgramFileManager>(fileManager);

            //Compilation helpers
            ProjectCompilationHelper projectCompileHelper = new ProjectCompilationHelper(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>());

            container.Register<IProjectCompilationHelper>(projectCompileHelper);

            ProjectManagerCompilationHelper compileHelper = new ProjectManagerCompilationHelper(
                container.Resolve<IProjectCompilationHelper>(),
                container.Resolve<ProjectManager>());

            container.Register<IProjectManagerCompilationHelper>(compileHelper);

            //Result converter
            Func<VisionToolInstance[]> toolGetter = () => container.Resolve<IVisionEngineClientService>().VisionToolInstances.ToArray();
            // The converter factory gets a delegate instead of the vision client because
            // VisionEngineClientService itself needs IResultConverterFactory. The delegate
            // resolves the client only when called, by which time the client has been registered
            // just below, and it copies the client's tool instances into a new array on each call.
            container.Register<IResultConverterFactory>(new ResultConverterFactory(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                toolGetter));

            //Create the vision services
            container.Register<IVisionEngineClientService>(
                new VisionEngineClientService(container.Resolve<ILanguageService>(),
                    container.Resolve<ILogService>(),
                    container.Resolve<IResultConverterFactory>()));

            // Robot vision calibration services
            var pvInitializer = new PVProjectInitializer(projectManager);
            // The calibration service reaches the shared ProjectManager through
            // PVProjectInitializer, and uses the same ControllerHelper as the other controller
            // components.
            var calibrationService = new RobotVisionCalibrationService(container.Resolve<ILanguageService>(), container.Resolve<ILogService>(), container.Resolve<ControllerHelper>(), pvInitializer);
            container.Register<IRobotVisionCalibrationService>(calibrationService);
            container.Register<IStereoCalibrationVersionService>(
                new StereoCalibrationVersionService(container.Resolve<ILogService>()));

            //Help service
            container.Register<IHelpService>(
                new HelpService(
                    container.Resolve<ILanguageService>(),
                    container.Resolve<ILogService>(), 
                    "Help\\",
                    "CALVOBEX_help.chm"));

            //Monitoring manager
            container.Register<MonitoringManager>(new MonitoringManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<ControllerHelper>()));

            //Statement defaults service
            var statementDefaultInitializer = new StatementDefaultInitializer(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IStatementRegistry>(),
                container.Resolve<IVisionEngineClientService>());
            // The initializer resolves IVisionEngineClientService, so this registration must stay
            // below the vision client's.
            container.Register<IStatementDefaultService>(new StatementDefaultService(statementDefaultInitializer));

            //Application service
            AboutService aboutService = new AboutService(container.Resolve<ILanguageService>());
            // A language key, not display text, is set as the application name, and it is set
            // before the service is registered.
            aboutService.ApplicationNameKey = "CALVOBEX_ApplicationTitle";
            container.Register<IAboutService>(aboutService);

            //Clipboard service
            container.Register<IClipboardService>(new ClipboardService(
                container.Resolve<ILanguageService>(), 
                container.Resolve<ILogService>()));

            //TCS manager
            string tcsMacroFolder = GetTCSMacroFolder();
            // TCS macros are read from Documents\Guidance Development Studio\GPL TCS Files, which
            // GetTCSMacroFolder creates if absent.
            TCSManager tcsManager = new TCSManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<ControllerHelper>(),
                new TCSConnection(container.Resolve<ILogService>(), 10000, 10100),
                tcsMacroFolder);

            container.Register<TCSManager>(tcsManager);

            //Visual resource manager
            string tempFolder;
            // The same variable receives both out parameters, so it ends up holding the last value
            // written: the Resources folder, Documents\Guidance Development Studio\GPL Visual
            // Scene\Resources. The Displays folder is still created on disk, but its path is not
            // kept.
            GetVisualSceneFolder(out tempFolder, out tempFolder);
            VisualResourceManager resourceManager = new VisualResourceManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                tempFolder);

            container.Register<VisualResourceManager>(resourceManager);

            //Visual display manager
            VisualDisplayDataManager displayManager = new VisualDisplayDataManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IKinematicService>(),
                container.Resolve<VisualResourceManager>(),
                container.Resolve<ProjectManager>(),
                container.Resolve<ControllerHelper>());

            container.Register<VisualDisplayDataManager>(displayManager);

            //Create the visualizer context
            WavefrontFileManager wavefrontFileManager = new WavefrontFileManager(container.Resolve<ILogService>());
            // The visualizer context receives the WavefrontFileManager, which the
            // RobotVisualizerHelper factories later read back through the context's
            // WavefrontFileManager property.
            VisualizerContext visualizerContext = new VisualizerContext(
                container.Resolve<ILogService>(),
                container.Resolve<ILanguageService>(),
                wavefrontFileManager);

            container.Register<IVisualizerContext>(visualizerContext);

            //Robot descriptor context
            SerializedRobotDescriptorContext robotContext = new SerializedRobotDescriptorContext(
                container.Resolve<ISettingsService>(),
                container.Resolve<IKinematicService>());

            // Depends on ISettingsService and IKinematicService, both registered above in this
            // method.
            container.Register<IRobotDescriptorContext>(robotContext);

            //Jog Driver
            var drvJog = new CalvobexJogDriver(
                container.Resolve<ILogService>(),
                container.Resolve<ILanguageService>(),
                container.Resolve<IRobotDescriptorContext>(),
                container.Resolve<ControllerHelper>());

            // Registered here so that InitializeManagers can resolve it and hand it to
            // JogControlManager.
            container.Register<IJogDriver>(drvJog);

            //Cad service
            container.Register<ICadImportService>(new CadImportService(container.Resolve<ILanguageService>()));

            //Gpl Formatter
            container.Register<IGplFormatter>(new GplFormatter(container.Resolve<ILanguageService>()));

            //Statement resource helper
            container.Register<IModuleResourceFileHelper>(new ModuleResourceFileHelper());

            //CALVOBEX statement data manager
            SequenceDataManager sequenceManager = new SequenceDataManager(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IGplNameService>(),
                container.Resolve<IStatementRegistry>(),
                container.Resolve<IGplFormatter>(),
                container.Resolve<IModuleResourceFileHelper>(),
                container.Resolve<GplProgramFileManager>(),
                container.Resolve<ProjectManager>(),
                container.Resolve<ControllerHelper>());

            // SequenceDataManager takes the name service, registry, formatter, resource helper,
            // program file manager, project manager and controller helper, so every one of those
            // must be registered before this point.
            container.Register<SequenceDataManager>(sequenceManager);

            //Window layout manager
            string layoutFolder = GetDefaultLayoutFolder();
            // Layouts live in Documents\Guidance Development Studio\CALVOBEX Layouts. This
            // LayoutManager is the one later resolved for the general prompt service, the main
            // view model and the main window.
            LayoutManager layoutManager = new LayoutManager(
                container.Resolve<ILogService>(),
                container.Resolve<ISettingsService>(),
                layoutFolder);

            container.Register<ILayoutManager>(layoutManager);

            //Stereo calibration robot info resolver
            container.Register<IStereoCalibrationRobotInfoResolver>(
                new StereoCalibrationRobotInfoResolver(
                    container.Resolve<ILanguageService>(),
                    container.Resolve<ILogService>(),
                    container.Resolve<IRobotDescriptorContext>()));

            //Trajectory generator
            container.Register<ITrajectoryGenerator>(new TrajectoryGenerator(container.Resolve<IKinematicService>()));

            // DataLog display settings
            container.Register<IDataLogDisplaySettingsService>(new DataLogDisplaySettingsService());

            //Return the container
            return container;
        }

        /// <summary>
        /// Creates the log and language services first and registers both. Nearly every later
        /// constructor takes them, and ProcessCommandLineArguments calls SetLanguage on the
        /// language service. The language service is constructed with this same log service
        /// instance.
        /// </summary>
        private void InitializeLanguageService(IServiceCollection serviceCollection)
        {
            //Create instances of the services
            LogService logService = new LogService();
            LanguageService languageService = new LanguageService(logService);

            //Add to the resolver
            serviceCollection.Register<ILogService>(logService);
            serviceCollection.Register<ILanguageService>(languageService);
        }

        /// <summary>
        /// Loads the embedded default language XML files after any -language option has been
        /// applied. It then hands the language service to the Actipro localizer and to static
        /// properties on helper and converter classes.
        /// </summary>
        private void LoadLanguageResources(IServiceCollection serviceCollection)
        {
            //Create instances of the services
            ILanguageService languageService = serviceCollection.Resolve<ILanguageService>();

            //Load the language resources
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(LanguageHelper).Assembly, "Ralvenia.Wpf.Common.Resources", "DefaultLanguageKeysCALVOBEX.xml");
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(LanguageHelper).Assembly, "Ralvenia.Wpf.Common.Resources", "DefaultLanguageKeysCommon.xml");
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(LanguageHelper).Assembly, "Ralvenia.Wpf.Common.Resources", "DefaultLanguageKeysVision.xml");

            // The last two files come from the communication and code assemblies, each located
            // through a type defined in it; the first three come from the WPF resources assembly.
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(ControllerHelper).Assembly, "Ralvenia.Common.Communication", "DefaultLanguageKeys.xml");
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(StatementRegistry).Assembly, "Ralvenia.Common.Code", "DefaultLanguageKeys.xml");

            //Initialize the Actipro language helper
            new ActiproLocalizerService(languageService).Initialize();

            //Put into the enum language helpers
            LanguageHelper.LanguageService = languageService;
            // These converters read the language service from static properties rather than from
            // the collection, so the properties are set here, before HandleStartup creates the
            // main window and its bindings.
            EnumItemSourceStringConverter.LanguageService = languageService;
            StringToEnumConverter.LanguageService = languageService;
            EnumToStringListConverter.LanguageService = languageService;
            EnumToStringConverter.LanguageService = languageService;

            //Update other helpers
            TypeNameConverter.LanguageService = languageService;
        }

        /// <summary>
        /// Builds the controller-facing managers and their drivers, then registers them in a block
        /// near the end. Until that block runs, the JogToManager and SetToolManager drivers receive
        /// executionManager as a local instance, and the selected robot service receives the local
        /// jogManager.
        /// </summary>
        private void InitializeManagers(IServiceCollection serviceCollection)
        {
            //Create the instances of the services
            ConnectionManager connectionManager = new ConnectionManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            JogControlManager jogManager = new JogControlManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<IJogDriver>(),
                serviceCollection.Resolve<ControllerHelper>());

            IOControlManager ioManager = new IOControlManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            OutputManager outputManager = new OutputManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            DialogManager dialogManager = new DialogManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            UserConsoleManager userConsoleManager = new UserConsoleManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            ExecutionManager executionManager = new ExecutionManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>());

            // One DefaultDirectoryResolver is shared by the jog-to and set-tool drivers through
            // lambdas that return this same instance on every call.
            var resolverCalvobex = new DefaultDirectoryResolver();
            // JogSpeed is read through a lambda that resolves JogControlManager at call time. That
            // works only after the registration further down has run, and each call returns the
            // current speed rather than a value fixed at construction.
            CalvobexJogToDriver jogToDriver = new CalvobexJogToDriver(
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ITrajectoryGenerator>(),
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<ProjectManager>(),
                executionManager,
                () => serviceCollection.Resolve<JogControlManager>().JogSpeed,
                () => resolverCalvobex);

            // Registered immediately because the JogToManager created next resolves IJogToDriver.
            serviceCollection.Register<IJogToDriver>(jogToDriver);

            JogToManager jogToManager = new JogToManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<IJogToDriver>());

            //Set tool
            var drvSetTool = new CalvobexSetToolDriver(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<ProjectManager>(),
                executionManager,
                () => resolverCalvobex);

            // The same pattern as above: the set-tool driver is registered just before
            // SetToolManager resolves it.
            serviceCollection.Register<ISetToolDriver>(drvSetTool);
            SetToolManager setToolManager = new SetToolManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<ISetToolDriver>());

            FileManager fileManager = new FileManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>());

            // The FileManager starts with a controller connection; InitializeVisionFileManager
            // later adds a vision connection to the same instance.
            GplFileManagerConnection gplFileConnection = new GplFileManagerConnection(
                serviceCollection.Resolve<ILanguageService>(),
                "Common_FileManager_Controller",
                serviceCollection.Resolve<ControllerHelper>());

            fileManager.AddConnection(gplFileConnection);

            // The data-log folder persists under Documents, while the cache folder is deleted and
            // recreated on each call, so anything cached by a previous run is gone.
            string dataLoggingFileFolder = GetDefaultDataLoggerFolder();
            string dataLogCache = GetDataLoggerCacheFolder();
            DataLogManager dataLogManager = new DataLogManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<ISettingsService>(),
                serviceCollection.Resolve<ControllerHelper>(),
                dataLoggingFileFolder,
                dataLogCache);

            //Register the implementations
            serviceCollection.Register<ConnectionManager>(connectionManager);
            // These registrations must precede the visualizer state managers below, which resolve
            // ConnectionManager. They must also precede the later Initialize methods, which
            // resolve the other managers.
            serviceCollection.Register<JogControlManager>(jogManager);
            serviceCollection.Register<IOControlManager>(ioManager);
            serviceCollection.Register<OutputManager>(outputManager);
            serviceCollection.Register<DialogManager>(dialogManager);
            serviceCollection.Register<UserConsoleManager>(userConsoleManager);
            serviceCollection.Register<ExecutionManager>(executionManager);
            serviceCollection.Register<JogToManager>(jogToManager);
            serviceCollection.Register<SetToolManager>(setToolManager);
            serviceCollection.Register<FileManager>(fileManager);
            serviceCollection.Register<DataLogManager>(dataLogManager);

            //Register the selected robot service
            SelectedRobotService selectedRobotService = new SelectedRobotService(jogManager);
            // The selected robot service is built on the jog manager instance directly, not
            // resolved from the collection.
            serviceCollection.Register<ISelectedRobotService>(selectedRobotService);

            //Register the visualizer state manager
            DefaultRobotVisualizerStateManager defaultRobotStateManager = new DefaultRobotVisualizerStateManager(
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<IKinematicService>(),
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<IVisualizerContext>(),
                serviceCollection.Resolve<ConnectionManager>(),
                serviceCollection.Resolve<VisualResourceManager>());

            serviceCollection.Register<IDefaultRobotVisualizerStateManager>(defaultRobotStateManager);

            // The project visualizer state manager uses ProjectManager, GpoDataManager and
            // VisualDisplayDataManager from InitializeServices, together with the visualizer
            // context and the robot descriptor context.
            GplProjectVisualizerStateManager gplProjectStateManager = new GplProjectVisualizerStateManager(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<IKinematicService>(),
                serviceCollection.Resolve<ITrajectoryGenerator>(),
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<IVisualizerContext>(),
                serviceCollection.Resolve<VisualResourceManager>(),
                serviceCollection.Resolve<ProjectManager>(),
                serviceCollection.Resolve<GpoDataManager>(),
                serviceCollection.Resolve<VisualDisplayDataManager>());

            serviceCollection.Register<IGplProjectVisualizerStateManager>(gplProjectStateManager);
        }

        /// <summary>
        /// Registers the general, CALVOBEX and vision prompt services. They draw on services from
        /// InitializeServices and on managers from InitializeManagers, so this step must come after
        /// both.
        /// </summary>
        private void InitializePromptService(IServiceCollection container)
        {
            //Create the general prompt service
            GeneralPromptService generalService = new GeneralPromptService(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<INotificationService>(),
                container.Resolve<IStatementRegistry>(),
                container.Resolve<IStatementResourceManager>(),
                container.Resolve<ICustomStatementDefinitionManager>(),
                container.Resolve<IProtectionService>(),
                container.Resolve<IApplicationLicenseService>(),
                container.Resolve<ILayoutManager>(),
                container.Resolve<IKinematicService>(),
                container.Resolve<ConnectionManager>(),
                container.Resolve<VisualResourceManager>(),
                container.Resolve<IRobotDescriptorContext>(),
                container.Resolve<ICadImportService>(), 
                container.Resolve<IVisualizerContext>());

            container.Register<IGeneralPromptService>(generalService);

            //Create a function to get a robot visualizer
            Func<VisualDisplay, RobotVisualizerHelper> getRobotVisualizer = visualDisplay =>
            {
                // Each call builds a new RobotVisualizerHelper for the given display and resolves
                // its dependencies from the collection at that moment, not when the delegate is
                // created.
                return new RobotVisualizerHelper(
                    container.Resolve<ILogService>(),
                    container.Resolve<ILanguageService>(),
                    container.Resolve<IKinematicService>(),
                    container.Resolve<IVisualizerContext>().WavefrontFileManager,
                    container.Resolve<IRobotDescriptorContext>(),
                    container.Resolve<IDefaultRobotVisualizerStateManager>(),
                    container.Resolve<INotificationService>(),
                    container.Resolve<VisualResourceManager>(),
                    container.Resolve<ConnectionManager>(),
                    container.Resolve<GpoDataManager>(),
                    visualDisplay);
            };

            //Create the CALVOBEX prompt service
            CALVOBEXPromptService calvobexService = new CALVOBEXPromptService(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<IGplNameService>(),
                container.Resolve<INotificationService>(),
                container.Resolve<ISettingsService>(),
                container.Resolve<IProjectCompilationHelper>(),
                container.Resolve<IVisionEngineClientService>(),
                container.Resolve<IStatementRegistry>(),
                container.Resolve<IKinematicService>(),
                container.Resolve<IRobotDescriptorContext>(),
                container.Resolve<ISelectedRobotService>(),
                container.Resolve<IGplFormatter>(),
                container.Resolve<ControllerHelper>(),
                container.Resolve<GplDiscoveryManager>(),
                container.Resolve<ProjectManager>(),
                container.Resolve<JogToManager>(),
                container.Resolve<GpoDataManager>(),
                container.Resolve<DataLogManager>(),
                container.Resolve<IProjectManagerCompilationHelper>(),
                getRobotVisualizer,
                container.Resolve<IOControlManager>(), 
                container.Resolve<IModuleResourceFileHelper>(),
                container.Resolve<GplProgramFileManager>());

            // The CALVOBEX prompt service is registered under IGDSPromptService, the interface the
            // main view model resolves.
            container.Register<IGDSPromptService>(calvobexService);

            //Create the Vision Service
            VisionPromptService visionService = new VisionPromptService(
                container.Resolve<ILanguageService>(),
                container.Resolve<ILogService>(),
                container.Resolve<ISettingsService>(),
                container.Resolve<INotificationService>(),
                container.Resolve<IGplNameService>(),
                container.Resolve<IVisionEngineClientService>(),
                container.Resolve<IRobotVisionCalibrationService>(),
                container.Resolve<IStereoCalibrationVersionService>(),
                container.Resolve<ISelectedRobotService>(),
                container.Resolve<PvDiscoveryManager>(),
                container.Resolve<IStereoCalibrationRobotInfoResolver>(),
                container.Resolve<IResultConverterFactory>());

            // The vision prompt service combines the calibration, discovery and converter services
            // from InitializeServices with ISelectedRobotService from InitializeManagers.
            container.Register<IVisionPromptService>(visionService);
        }

        /// <summary>
        /// Adds a second connection to the FileManager registered in InitializeManagers; this one
        /// is backed by the vision engine client.
        /// </summary>
        private void InitializeVisionFileManager(IServiceCollection serviceCollection)
        {
            // Add a vision service to the file manager
            FileManager fileManager = serviceCollection.Resolve<FileManager>();

            VisionFileManagerConnection visionFileConnection = new VisionFileManagerConnection(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                "Common_FileManager_VisionServer",
                serviceCollection.Resolve<IVisionEngineClientService>());

            fileManager.AddConnection(visionFileConnection);
        }

        /// <summary>
        /// Builds the sample project file generator and the sample builder, then registers the
        /// builder under IApplicationSampleBuilder for the main view model.
        /// </summary>
        private void InitializeApplicationSamples(IServiceCollection serviceCollection)
        {
            //Setup file generator
            ApplicationSampleProjectFileGenerator fileGenerator = new ApplicationSampleProjectFileGenerator(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<IGplNameService>(),
                serviceCollection.Resolve<IStatementRegistry>(),
                serviceCollection.Resolve<IKinematicService>());

            //Create the function to get a robot visualizer
            Func<RobotVisualizerHelper> getRobotVisualizer = () =>
            {
                // Unlike the prompt-service factory, this one takes no display and passes null as
                // the helper's display argument; each call still creates a new helper and resolves
                // its dependencies at call time.
                return new RobotVisualizerHelper(
                    serviceCollection.Resolve<ILogService>(),
                    serviceCollection.Resolve<ILanguageService>(),
                    serviceCollection.Resolve<IKinematicService>(),
                    serviceCollection.Resolve<IVisualizerContext>().WavefrontFileManager,
                    serviceCollection.Resolve<IRobotDescriptorContext>(),
                    serviceCollection.Resolve<IDefaultRobotVisualizerStateManager>(),
                    serviceCollection.Resolve<INotificationService>(),
                    serviceCollection.Resolve<VisualResourceManager>(),
                    serviceCollection.Resolve<ConnectionManager>(),
                    serviceCollection.Resolve<GpoDataManager>(),
                    null);
            };

            //Create the builder
            ApplicationSampleBuilder sampleBuilder = new ApplicationSampleBuilder(
                serviceCollection.Resolve<ILanguageService>(),
                serviceCollection.Resolve<ILogService>(),
                serviceCollection.Resolve<INotificationService>(),
                serviceCollection.Resolve<IGplNameService>(),
                serviceCollection.Resolve<IStatementRegistry>(),
                fileGenerator,
                serviceCollection.Resolve<IRobotDescriptorContext>(),
                serviceCollection.Resolve<JogControlManager>(),
                serviceCollection.Resolve<JogToManager>(),
                serviceCollection.Resolve<ProjectManager>(),
                serviceCollection.Resolve<GpoDataManager>(),
                serviceCollection.Resolve<SequenceDataManager>(),
                serviceCollection.Resolve<VisualDisplayDataManager>(),
                serviceCollection.Resolve<ControllerHelper>(),
                serviceCollection.Resolve<IVisionEngineClientService>(),
                serviceCollection.Resolve<IRobotVisionCalibrationService>(),
                getRobotVisualizer);

            serviceCollection.Register<IApplicationSampleBuilder>(sampleBuilder);
        }
        #endregion

        private string GetSettingsFile()
        {
            // The settings path is AppData\GPL Projects\RalveniaGDSUI\Settings52.txt.
            // GetGplProjectBaseFolder creates the GPL Projects folder, but this method does not
            // create the RalveniaGDSUI subfolder.
            return Path.Combine(GetGplProjectBaseFolder(), "RalveniaGDSUI", "Settings52.txt");
        }

        private string GetBaseUserDataFolder()
        {
            // SpecialFolder.Personal is the user's Documents folder on Windows. This method only
            // builds the path; callers create the folder with Directory.CreateDirectory, which
            // also creates missing parent folders.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Guidance Development Studio");
        }

        /// <summary>Gets the base folder where the GPL projects are stored.</summary>
        /// <returns>The base folder path.</returns>
        private string GetGplProjectBaseFolder()
        {
            // Get the applications folder
            string projectCacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // This base folder is in roaming AppData, separate from the Documents-based folder
            // with the same leaf name in GetGplProjectFolder.
            projectCacheFolder = Path.Combine(projectCacheFolder, "GPL Projects");

            if (!System.IO.Directory.Exists(projectCacheFolder))
            {
                System.IO.Directory.CreateDirectory(projectCacheFolder);
            }

            return projectCacheFolder;
        }

        /// <summary>Gets the folder where the GPL project cache should be stored.</summary>
        /// <returns>The project cache folder.</returns>
        private string GetGplProjectCacheFolder()
        {
            string projectCacheRoot = GetGplProjectBaseFolder();
            // A new GUID on each call gives a distinct folder, so each launch puts its project
            // cache in a new subfolder of the base folder; earlier folders are not removed here.
            string newFolder = Guid.NewGuid().ToString();

            string projectCacheFolder = Path.Combine(projectCacheRoot, newFolder);

            if (!System.IO.Directory.Exists(projectCacheFolder))
            {
                System.IO.Directory.CreateDirectory(projectCacheFolder);
            }

            return projectCacheFolder;
        }

        /// <summary>Gets the default GPL project folder.</summary>
        /// <returns>The project folder.</returns>
        private string GetGplProjectFolder()
        {
            string projectCacheFolder = GetBaseUserDataFolder();
            projectCacheFolder = Path.Combine(projectCacheFolder, "GPL Projects");

            // CreateDirectory also creates any missing parent, including the Guidance Development
            // Studio folder itself.
            if (!System.IO.Directory.Exists(projectCacheFolder))
            {
                System.IO.Directory.CreateDirectory(projectCacheFolder);
            }

            return projectCacheFolder;
        }

        /// <summary>Gets the TCS macro file containing folder.</summary>
        /// <returns>The GPL TCS file folder.</returns>
        private string GetTCSMacroFolder()
        {
            string base_Folder = GetBaseUserDataFolder();
            base_Folder = Path.Combine(base_Folder, "GPL TCS Files");

            if (!System.IO.Directory.Exists(base_Folder))
            {
                System.IO.Directory.CreateDirectory(base_Folder);
            }

            return base_Folder;
        }

        /// <summary>Gets the GPL visual scene folder.</summary>
        private void GetVisualSceneFolder(out string sceneFolder, out string resourceFolder)
        {
            string base_Folder = GetBaseUserDataFolder();
            base_Folder = Path.Combine(base_Folder, "GPL Visual Scene");

            if (!System.IO.Directory.Exists(base_Folder))
            {
                System.IO.Directory.CreateDirectory(base_Folder);
            }

            // Both subfolders are created on every call, whatever the caller does with the
            // returned paths.
            sceneFolder = Path.Combine(base_Folder, "Displays");
            if (!Directory.Exists(sceneFolder))
            {
                Directory.CreateDirectory(sceneFolder);
            }

            resourceFolder = Path.Combine(base_Folder, "Resources");
            if (!Directory.Exists(resourceFolder))
            {
                Directory.CreateDirectory(resourceFolder);
            }
        }

        /// <summary>Gets the root statement archive folder</summary>
        /// <returns>The root statement archive folder</returns>
        private string GetStatementArchiveFolder()
        {
            string base_Folder = GetBaseUserDataFolder();
            base_Folder = Path.Combine(base_Folder, "GPL Statements");

            if (!System.IO.Directory.Exists(base_Folder))
            {
                System.IO.Directory.CreateDirectory(base_Folder);
            }

            return base_Folder;
        }

        /// <summary>Gets the default layout folder</summary>
        /// <returns>The default layout folder</returns>
        private string GetDefaultLayoutFolder()
        {
            string base_Folder = GetBaseUserDataFolder();
            base_Folder = Path.Combine(base_Folder, "CALVOBEX Layouts");

            if (!System.IO.Directory.Exists(base_Folder))
            {
                System.IO.Directory.CreateDirectory(base_Folder);
            }

            return base_Folder;
        }

        /// <summary>Gets the default data-logger file folder</summary>
        /// <returns>The default Data-Logger file folder.</returns>
        private string GetDefaultDataLoggerFolder()
        {
            string folder_Location = GetBaseUserDataFolder();
            folder_Location = Path.Combine(folder_Location, "CALVOBEX DataLog");

            if (!Directory.Exists(folder_Location))
            {
                Directory.CreateDirectory(folder_Location);
            }

            return folder_Location;
        }

        /// <summary>Gets a data-logger cache folder that is emptied each time the application is launched.</summary>
        /// <returns>The default Data-Logger cache location.</returns>
        private string GetDataLoggerCacheFolder()
        {
            // DeleteDirectory removes the previous run's cache before CreateDirectory makes an
            // empty folder. This happens on every call, and InitializeManagers calls it once per
            // launch.
            string folder_Location = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            folder_Location = Path.Combine(folder_Location, "GPL DataLogger");

            // Empty any content from the DataLogger Cache Directory from the last running instance
            FileUtils.DeleteDirectory(folder_Location);
            Directory.CreateDirectory(folder_Location);
            return folder_Location;
        }

        /// <summary>Processes the command line arguments.</summary>
        /// <param name="args">The arguments.</param>
        private bool ProcessCommandLineArguments(IServiceCollection serviceCollection, string[] args)
        {
            //Create the list of options
            ArgumentParser parser = new ArgumentParser();

            // Only one option, -language, is defined; when it is given, its value is passed to the
            // language service below.
            OptionValue<string> languageOption = parser.Add<string>(
                "-language",
                "The language resources to use for the user interface",
                false);


            try
            {
                //Parse the arguments
                parser.Parse(args);
            }
            catch (Exception ex)
            {
                // A WPF process has no console of its own, so AttachConsole(-1) attaches to the
                // parent process's console and the message appears in the command prompt that
                // started the application. The result is ignored, so without a parent console the
                // text goes nowhere.
                AttachConsole(-1);
                Console.WriteLine(ex.Message);
            }


            //Check errors
            if (parser.ParseErrors)
            {
                // Returning false makes HandleStartup exit the process with code 0.
                return false;
            }

            //Check for help
            if (parser.WasHelpSelected)
            {
                // The help text is printed the same way, and returning false then stops startup.
                AttachConsole(-1);
                Console.WriteLine(parser.HelpMessage());
                return false;
            }

            //Check for any options
            if(languageOption.IsValueSet)
            {
                // SetLanguage runs before LoadLanguageResources, so the chosen language is already
                // set when the default language files are loaded.
                serviceCollection.Resolve<ILanguageService>().SetLanguage(languageOption.Value);
            } 

            //Return true to continue
            return true;
        }

        /// <summary>Registers the Activpro license.</summary>
        private void RegisterActiproLicense()
        {
            // Called first in HandleStartup, before the localizer and the windows built on the
            // Actipro libraries are created.
            ActiproLicenseManager.RegisterLicense("Example Licensee", "ACTIPRO-LICENSE-KEY-PLACEHOLDER");
        }
    }
}
