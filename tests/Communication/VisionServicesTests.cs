using System;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>
    /// The result converter factory and the robot calibration service, created as App.xaml.cs
    /// creates them, with the part's embedded language file loaded.
    /// </summary>
    public class VisionServicesTests
    {
        private readonly LogService logService = new LogService();
        private readonly LanguageService languageService;

        public VisionServicesTests()
        {
            this.languageService = new LanguageService(this.logService);
            LanguageUtils.LoadEmbeddedLanguageFile(this.languageService, typeof(ControllerHelper).Assembly, "Ralvenia.Common.Communication", "DefaultLanguageKeys.xml");
        }

        [Fact]
        public void ResultGridShowsChosenColumnsPerToolType()
        {
            VisionToolInstance blob = this.Tool("Blob1", "Blob");
            var factory = new ResultConverterFactory(this.languageService, this.logService, () => new[] { blob });
            var result = new VisionExecutionResult(new PvResults { Status = 1, ObjectID = 2, Xpos = 10.5f, Ypos = -3f, Roll = 45f, Info = new[] { 1f, 2.25f }, srtData = "ok" });

            Assert.Equal(new[] { "Status", "Object ID", "X", "Y", "Theta" }, factory.GetResultColumnNames(blob));
            Assert.Equal(8, factory.GetAllResultsColumnsAvailable(blob).Length);
            Assert.Equal("10.5", factory.GetResultValue(blob, result, "X"));
            Assert.Equal("45", factory.GetResultValue(blob, result, "Theta"));
            Assert.Equal("1,2.25", factory.GetResultValue(blob, result, "Info"));
            Assert.Equal(string.Empty, factory.GetResultValue(blob, result, "Unknown"));

            // The choice holds for every tool of the type, in column order, and drops unknown names.
            factory.SetResultsDisplay(new[] { "Data", "X", "Unknown" }, blob);
            Assert.Equal(new[] { "X", "Data" }, factory.GetResultColumnNames(this.Tool("Blob2", "Blob")));
            Assert.Equal(5, factory.GetResultColumnNames(this.Tool("Edge1", "Edge")).Length);

            // A tool that locates nothing has no result columns and no markers.
            VisionToolInstance acquire = this.Tool("Acquire1", "Acquire");
            Assert.Empty(factory.GetAllResultsColumnsAvailable(acquire));
            Assert.Empty(factory.GetMarkers(acquire, result));
            Assert.Single(factory.GetMarkers(blob, result));
        }

        [Fact]
        public void RequestWithoutServerReportsErrorAndEndsRunning()
        {
            var helper = new ControllerHelper(new Communications());
            var service = new RobotVisionCalibrationService(this.languageService, this.logService, helper, new PVProjectInitializer(helper));
            var errors = 0;
            var sawRunning = false;
            service.ErrorDetected += ex => Interlocked.Increment(ref errors);
            service.PropertyChanged += (s, e) => sawRunning |= e.PropertyName == nameof(service.IsRunning) && service.IsRunning;

            service.MovePicturePosition(1);
            service.SetLocateTargetSetting("CameraNumber", 1);
            Assert.True(sawRunning);

            SpinWait.SpinUntil(() => !service.IsRunning, 5000);
            Assert.False(service.IsRunning);
            Assert.Equal(2, errors);
            Assert.False(service.IsConnected);

            // Disconnecting a service that never connected leaves the controller alone.
            service.Disconnect();
        }

        [Fact]
        public void UnbalancedSolveKeepsFolderMonitorOn()
        {
            var helper = new ControllerHelper(new Communications());
            var robot = new RobotVisionCalibrationService(this.languageService, this.logService, helper, new PVProjectInitializer(helper));
            var vision = new VisionEngineClientService(this.languageService, this.logService, new ResultConverterFactory(this.languageService, this.logService, () => new VisionToolInstance[0]));
            var monitor = new DirectoryMonitor(this.languageService, this.logService);
            var settings = new ClassifierTrainSettings(this.languageService, this.logService) { TotalPositiveImages = 1, TotalNegativeImages = 5 };
            monitor.Enable();

            Assert.Throws<InvalidOperationException>(() => new SolveRun(this.logService, this.languageService, vision, robot, monitor, settings).Run());
            Assert.True(monitor.IsEnabled);
            monitor.Disable();
        }

        /// <summary>Runs the solve work on the test thread; the command itself runs only with both services connected.</summary>
        private sealed class SolveRun : ClassifierSolveCommand
        {
            public SolveRun(ILogService log, ILanguageService language, IVisionEngineClientService vision, IRobotVisionCalibrationService robot, DirectoryMonitor monitor, ClassifierTrainSettings settings)
                : base(log, language, vision, robot, monitor, settings) { }

            public void Run() => this.OnExecute();
        }

        private VisionToolInstance Tool(string name, string type)
        {
            return new VisionToolInstance(this.languageService, this.logService, name, type, 1, null);
        }
    }
}
