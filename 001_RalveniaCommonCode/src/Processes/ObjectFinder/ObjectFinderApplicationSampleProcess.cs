/*
 * Object Finder sample process that wires its settings and generate command to the services and
 * data managers it is given. The constructor passes the shared services, robot driver, jog
 * managers, controller helper and robot number to the base process. It keeps the rest in fields
 * and creates the settings object. InitializeCommands, an override of the base step, builds the
 * generate command from those fields, the process itself and the settings. It routes the command's
 * errors to the process error handler and then lets the base finish command setup.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;

namespace Ralvenia.Common.Code.Processes.ObjectFinder
{
    /// <summary>
    /// Object Finder specific process.
    /// </summary>
    public class ObjectFinderApplicationSampleProcess : ApplicationSampleProcessBase<ObjectFinderApplicationSampleSettings>
    {
        #region Private Fields

        /// <summary>
        /// In this class these fields are read only in InitializeCommands, which hands them to the
        /// generate command. The language, log and jog control services also go to the base
        /// constructor.
        /// </summary>
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator;
        private readonly JogControlManager jogControlManager;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        #endregion

        #region ~Ctor

        /// <summary>
        /// .Ctor
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="logService"></param>
        /// <param name="robotProcessDriver"></param>
        /// <param name="gplNameService"></param>
        /// <param name="statementRegistry"></param>
        /// <param name="visionEngineClientService"></param>
        /// <param name="applicationSampleProjectFileGenerator"></param>
        /// <param name="controllerHelper"></param>
        /// <param name="jogControlManager"></param>
        /// <param name="jogToManager"></param>
        /// <param name="projectManager"></param>
        /// <param name="gpoDataManager"></param>
        /// <param name="sequenceDataManager"></param>
        /// <param name="visualDisplayDataManager"></param>
        /// <param name="robotNumber"></param>
        public ObjectFinderApplicationSampleProcess(ILanguageService languageService, ILogService logService,
            IRobotProcessDriver robotProcessDriver, IGplNameService gplNameService, IStatementRegistry statementRegistry,
            IVisionEngineClientService visionEngineClientService, IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator, ControllerHelper controllerHelper, JogControlManager jogControlManager, JogToManager jogToManager, ProjectManager projectManager, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager, VisualDisplayDataManager visualDisplayDataManager, int robotNumber)
            : base(languageService,logService, robotProcessDriver, jogControlManager, jogToManager, controllerHelper, robotNumber)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.visionEngineClientService = visionEngineClientService;
            this.applicationSampleProjectFileGenerator = applicationSampleProjectFileGenerator;
            this.jogControlManager = jogControlManager;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;

            // Settings are built from the language, log and name services. The name service is
            // used only here and is not kept in a field.
            Settings = new ObjectFinderApplicationSampleSettings(languageService, logService, gplNameService);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            // The command is built from every stored field plus this process and its Settings.
            // Settings must therefore be assigned, as the constructor does, before this runs.
            GenerateCommand = new ObjectFinderGenerateCommand(languageService, logService,
                statementRegistry, visionEngineClientService, applicationSampleProjectFileGenerator, this, jogControlManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, Settings);
            // Errors raised by the command are forwarded to OnErrorDetected with the exception
            // only; the sender is dropped.
            GenerateCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };

            // Base setup runs last, after GenerateCommand is assigned, so anything it does with
            // the command sees this Object Finder command instance.
            base.InitializeCommands();
        }

        #endregion
    }
}
