/*
 * Sets up the dual-stereo variant of an application-sample process. The constructor hands the
 * common services to the base class, keeps the rest in fields, and creates a settings object that
 * holds separate pick and place property sets. InitializeCommands then builds the generate command
 * from those fields, this process and that same Settings instance, and forwards the command's
 * errors to the process's own error event. Because InitializeCommands reads the fields and
 * Settings, the constructor body must assign them before it runs.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Statements;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Microsoft.Win32;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Code;

namespace Ralvenia.Common.Code.Processes.DualStereo
{
    /// <summary>
    /// The base class is generic over its settings type; here that type is
    /// DualStereoApplicationSampleSettings, which the constructor creates and assigns to Settings.
    /// </summary>
    public class DualStereoApplicationSampleProcess : ApplicationSampleProcessBase<DualStereoApplicationSampleSettings>
    {
        #region Variables

        /// <summary>
        /// In the code shown, these fields are read only when InitializeCommands creates the
        /// generate command. languageService, logService and jogControlManager are also passed to
        /// the base constructor.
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

        /// <summary>
        /// The constructor
        /// </summary>
        public DualStereoApplicationSampleProcess(ILanguageService languageService, ILogService logService, IRobotProcessDriver robotProcessDriver, IGplNameService gplNameService, IStatementRegistry statementRegistry, IVisionEngineClientService visionEngineClientService, IApplicationSampleProjectFileGenerator applicationSampleProjectFileGenerator, ControllerHelper controllerHelper, JogControlManager jogControlManager, JogToManager jogToManager, ProjectManager projectManager, GpoDataManager gpoDataManager, SequenceDataManager sequenceDataManager, VisualDisplayDataManager visualDisplayDataManager, int robotNumber) : base(languageService, logService, robotProcessDriver, jogControlManager, jogToManager, controllerHelper, robotNumber)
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

            // Settings gets the language, log and name services. The pick and place property sets
            // inside it take their default names from the prefixes the settings pass to them.
            Settings = new DualStereoApplicationSampleSettings(languageService, logService, gplNameService);
        }

        /// <summary>
        /// Passing this process and the shared Settings lets the command read the same pick and
        /// place properties the process exposes. Each call creates a new command object.
        /// </summary>
        protected override void InitializeCommands()
        {
            // Errors the generate command reports are passed on to this process's error event.
            GenerateCommand = new DualStereoGenerateCommand(languageService, logService, statementRegistry, visionEngineClientService, applicationSampleProjectFileGenerator, this, jogControlManager, projectManager, gpoDataManager, sequenceDataManager, visualDisplayDataManager, Settings);
            GenerateCommand.ErrorDetected += (sender, ex) => { OnErrorDetected(ex); };
            // The base implementation runs after GenerateCommand is assigned and its error handler
            // is attached, so anything it does with GenerateCommand uses the new command.
            base.InitializeCommands();
        }
    }
}
