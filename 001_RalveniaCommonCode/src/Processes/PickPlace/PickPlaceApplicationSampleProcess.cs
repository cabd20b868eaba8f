/*
 * Plugs the pick-and-place application sample into the shared process base. It keeps the services
 * and data managers that the generate step needs, creates the pick-and-place settings, and builds
 * the generate command from them. The base receives the driver, the jog managers, the controller
 * helper and the robot number. The name service is used only to build the settings.
 * InitializeCommands assigns GenerateCommand and hooks its error event before calling the base
 * version.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes.PickPlace
{
    public class PickPlaceApplicationSampleProcess : ApplicationSampleProcessBase<PickPlaceApplicationSampleSettings>
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator;

        /// <summary>
        /// jogControlManager goes to the base constructor and is also kept here, because the
        /// generate command needs it too.
        /// </summary>
        private readonly JogControlManager jogControlManager;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly SequenceDataManager sequenceDataManager;
        private readonly VisualDisplayDataManager visualDisplayDataManager;
        
        public PickPlaceApplicationSampleProcess(ILanguageService languageService, ILogService logService,
            IRobotProcessDriver robotProcessDriver, IGplNameService gplNameService,
            IStatementRegistry statementRegistry, IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator,
            ControllerHelper controllerHelper, JogControlManager jogControlManager, JogToManager jogToManager,
            ProjectManager projectManager, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager,
            VisualDisplayDataManager visualDisplayDataManager, int robotNumber) :
            base(languageService, logService, robotProcessDriver, jogControlManager, jogToManager, controllerHelper, robotNumber)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.applicationSampleProjectFileGenerator = applicationSampleProjectFileGenerator;
            
            this.jogControlManager = jogControlManager;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.sequenceDataManager = sequenceDataManager;
            this.visualDisplayDataManager = visualDisplayDataManager;
            // The command built in InitializeCommands receives this same settings instance, so
            // values edited on Settings are the ones used when generating.
            Settings = new PickPlaceApplicationSampleSettings(languageService, logService, gplNameService);
        }

        protected override void InitializeCommands()
        {
            // Passes this process itself to the command along with every stored manager and
            // service.
            GenerateCommand = new PickPlaceGenerateCommand(languageService, logService, statementRegistry,
                applicationSampleProjectFileGenerator, this, jogControlManager, projectManager, gpoDataManager, sequenceDataManager, 
                visualDisplayDataManager, Settings);
            // Errors raised by the command are forwarded through the process's OnErrorDetected;
            // the sender argument is dropped.
            GenerateCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            
            // Runs after GenerateCommand and its handler are set, so the base version runs with
            // the pick-place command already assigned.
            base.InitializeCommands();
        }
    }
}
