using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using DeviceStandIn.Vision;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Vision.ObjectFinding;
using Ralvenia.Common.Communication.Protocols.PVComm;
using Ralvenia.Common.Communication.Protocols.PVComm.VisionServer;
using Ralvenia.Common.Communication.Protocols.PVRemote.Client;
using Ralvenia.Common.Communication.Vision.Files;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Xunit;

namespace Ralvenia.Tests.Devices
{
    // The vision client, created as App.xaml.cs creates it, against the stand-in vision server at its own address.
    [Collection("Devices")]
    public sealed class VisionServerTests : IDisposable
    {
        /// <summary>
        /// In milliseconds: every wait gives up after 20 seconds.
        /// </summary>
        private const int Timeout = 20000;

        private readonly LogService logService = new LogService();
        private readonly LanguageService languageService;
        private readonly List<Exception> errors = new List<Exception>();
        private readonly VisionEngineClientService service;

        public VisionServerTests()
        {
            this.languageService = new LanguageService(this.logService);
            LanguageUtils.LoadEmbeddedLanguageFile(this.languageService, typeof(ControllerHelper).Assembly, "Ralvenia.Common.Communication", "DefaultLanguageKeys.xml");
            // The factory and the service need each other, so the lambda reads this variable
            // later. It is null until the service is assigned below, so the factory must not call
            // it while being constructed.
            VisionEngineClientService client = null;
            var factory = new ResultConverterFactory(this.languageService, this.logService, () => client.VisionToolInstances.ToArray());
            this.service = client = new VisionEngineClientService(this.languageService, this.logService, factory);
            // Errors may be raised on other threads, so adding takes the same lock that ErrorCount
            // reads under.
            this.service.ErrorDetected += ex => { lock (this.errors) this.errors.Add(ex); };
        }

        [Fact]
        public void ConnectsLoadsProjectRunsProcessAndReadsResult()
        {
            RemoteCamera shownCamera = null;
            this.service.ImageUpdated += (sender, e) => shownCamera = e.Camera;
            this.service.Connect(VisionServer.Address.ToString());
            var helper = new VisionProjectClientHelper(this.service);
            helper.ClearActiveProject();
            helper.CreateAcquisitionTool(1, "Acquire1");
            helper.CreateFiducialLocatorTool(1, "Fiducial1");
            helper.SetToolProperty("Fiducial1", "xpos", 12.5);
            helper.SetToolProperty("Fiducial1", "dictionaryconfiguration", FiducialType.Dict7X7_1000);
            helper.SetToolProperty("Fiducial1", "markernumber", 5);
            helper.CreateProcess("Locate", "Acquire1", "Fiducial1");
            helper.SaveProject("LocateProject");
            // Clearing before loading makes the check below see the loaded project, not the one
            // still in memory.
            helper.ClearActiveProject();

            helper.LoadProject("LocateProject");
            // The loaded project holds exactly one process, with tools in creation order.
            Assert.Equal(new[] { "Acquire1", "Fiducial1" }, this.service.VisionProcesses.Single().VisionTools.Select(t => t.VisionTool.InstanceName));
            this.service.RunVisionProcess("Locate");
            PvResults[] results = null;
            this.service.GetProcessResults("Locate", r => results = r);
            // Results come back through the callback, not from the call.
            WaitFor(() => results != null);

            Assert.Empty(this.errors);
            Assert.Equal(VisionServer.Version, this.service.EngineVersion);
            // 12.5 is exact in both float and double, so exact equality holds on both result
            // paths.
            Assert.Equal(12.5f, Assert.Single(results).Xpos);
            VisionExecutionResult shown = Assert.Single(this.service.VisionToolInstances.Single(t => t.InstanceName == "Fiducial1").Results);
            Assert.Equal(12.5, shown.XPosition);
            Assert.Equal(new[] { 5f }, shown.sData);
            Assert.NotEmpty(shownCamera.CameraImage);
        }

        [Fact]
        public void ToolPropertyEditReachesServer()
        {
            this.service.Connect(VisionServer.Address.ToString());
            var helper = new VisionProjectClientHelper(this.service);
            helper.ClearActiveProject();
            helper.CreateAcquisitionTool(1, "Acquire1");

            // The Tool Properties window binds the typed value two-way.
            VisionToolInstanceProperty brightness = this.service.VisionToolInstances.Single().GetProperty("brightness");
            brightness.CurrentValueAsInt32 = 90;
            // The setter sends the value to the server asynchronously. Disconnecting before it
            // finishes could lose the edit.
            WaitFor(() => !brightness.IsUpdating);
            this.service.Disconnect();
            // Reconnecting rereads the tools from the server, so the value checked below is the
            // server's, not the local object's.
            this.service.Connect(VisionServer.Address.ToString());
            WaitFor(() => this.service.VisionToolInstances.Length == 1);

            Assert.Empty(this.errors);
            Assert.Equal(90, this.service.VisionToolInstances.Single().GetProperty("brightness").CurrentValueAsInt32);
        }

        [Fact]
        public void AutoSettingsLeaveFoundValuesOnTool()
        {
            this.service.Connect(VisionServer.Address.ToString());
            var helper = new VisionProjectClientHelper(this.service);
            helper.ClearActiveProject();
            helper.CreateAcquisitionTool(1, "Acquire1");
            double[] found = null;
            this.service.AutoSettings(1, 120, 51, "Acquire1", (status, gain, exposure, brightness, contrast) => found = new[] { brightness, contrast });
            WaitFor(() => found != null);

            VisionToolInstance tool = this.service.VisionToolInstances.Single();
            // The values found must also be left on the tool's properties.
            Assert.Equal(new double[] { 120, 20 }, found);
            Assert.Equal(new[] { 120, 20 }, new[] { tool.GetProperty("brightness").CurrentValueAsInt32, tool.GetProperty("contrast").CurrentValueAsInt32 });
        }

        [Fact]
        public void TemplatePictureIsOfTemplatesCamera()
        {
            RemoteCamera shownCamera = null;
            this.service.ImageUpdated += (sender, e) => shownCamera = e.Camera;
            this.service.Connect(VisionServer.Address.ToString());
            int? trained = null;
            // The server is shared by the whole collection, so a template left by another test is
            // removed first.
            this.service.DeleteObjectFinderTemplate("@Edit");
            this.service.SetObjectFinderTemplateSettings(new ObjectFinderTemplateInformation("@Edit") { CameraNumber = 2 });
            this.service.TakeObjectFinderTemplatePicture("@Edit");
            this.service.TrainObjectFinderTemplate("@Edit", status => trained = status);
            WaitFor(() => trained != null);
            this.service.CopyObjectFinderTemplate("@Edit", "Seam");
            // The copy arrives asynchronously; it must keep the source's camera 2.
            WaitFor(() => this.service.ObjectFinderTemplates.Any(t => t.Name == "Seam" && t.CameraNumber == 2));

            Assert.Empty(this.errors);
            Assert.True(trained >= 0);
            Assert.Equal(2, shownCamera.CameraNumber);
            Assert.NotEmpty(shownCamera.CameraImage);
        }

        [Fact]
        public void FailedRetrainingOfTemplateIsReported()
        {
            this.service.Connect(VisionServer.Address.ToString());
            var settings = new ObjectFinderTrainSettings(this.languageService, this.logService) { TemplateInformation = new ObjectFinderTemplateInformation("Seam") { CameraNumber = 1 } };
            var train = new ObjectFinderTrainCommand(this.logService, this.languageService, this.service, settings);
            var trainErrors = new List<Exception>();
            train.ErrorDetected += (sender, ex) => trainErrors.Add(ex);
            this.service.AcquireImage(1);
            // The command can only run once the acquired image is there.
            WaitFor(() => train.CanExecute());
            train.Execute();
            WaitFor(() => !train.IsRunning);
            // The first training succeeds, so the error below comes only from camera 9.
            Assert.True(settings.SolutionGenerated);

            // The server has no camera 9, so it has no image to train from.
            settings.TemplateInformation.CameraNumber = 9;
            train.Execute();
            WaitFor(() => !train.IsRunning);

            // Exactly one error: only the second training fails.
            Assert.IsType<InvalidOperationException>(Assert.Single(trainErrors));
        }

        [Fact]
        public void LiveVideoBringsNewImagesUntilStopped()
        {
            int images = 0;
            this.service.ImageUpdated += (sender, e) => Interlocked.Increment(ref images);
            this.service.Connect(VisionServer.Address.ToString());
            this.service.LiveVideo(1);
            // Two or more images show a continuous stream rather than a single picture.
            WaitFor(() => Volatile.Read(ref images) >= 2);
            this.service.StopLiveVideo();
            WaitFor(() => !this.service.IsLive);
            // Counted only after live video is off. The pause gives late images time to arrive,
            // and an equal count means none came after stopping.
            int stopped = Volatile.Read(ref images);
            Thread.Sleep(200);

            Assert.Empty(this.errors);
            Assert.Equal(stopped, Volatile.Read(ref images));
        }

        [Fact]
        public void FileManagerBacksUpVisionServerFiles()
        {
            // A separate folder, deleted at the end of the test.
            string backup = Path.Combine(Path.GetTempPath(), "RalveniaVisionBackup-" + Guid.NewGuid().ToString("N"));
            // Created before Connect, so IsActive below shows it followed the connection.
            using (var files = new VisionFileManagerConnection(this.languageService, this.logService, "Vision", this.service))
            {
                this.service.Connect(VisionServer.Address.ToString());
                var helper = new VisionProjectClientHelper(this.service);
                helper.ClearActiveProject();
                helper.CreateAcquisitionTool(1, "Acquire1");
                helper.SaveProject("BackupProject");
                Assert.True(files.IsActive);

                files.PerformBackup(backup);
            }

            // The backup lays each project out as Project Data/<name>/<name>.txt.
            Assert.Contains("tool Acquire1 Acquire 1", File.ReadAllLines(Path.Combine(backup, "Project Data", "BackupProject", "BackupProject.txt")));
            Directory.Delete(backup, true);
        }

        [Fact]
        public void ErrorStatusOfServerIsReported()
        {
            this.service.Connect(VisionServer.Address.ToString());
            this.service.RunVisionProcess("NoSuchProcess");
            this.service.LoadProject("NoSuchProject");
            // Both failures are reported asynchronously; the order below is the order the requests
            // were sent.
            WaitFor(() => this.ErrorCount == 2);

            Assert.Equal(2, this.errors.Count);
            // The process failure carries its code in ErrorCode. The project failure is checked
            // only through its response text.
            Assert.Equal((int)ErrorCodes.UnknownProcessName, Assert.IsType<CommunicationException>(this.errors[0]).ErrorCode);
            Assert.Contains(((int)ErrorCodes.InvalidProjectName).ToString(), Assert.IsType<CommunicationException>(this.errors[1]).Response);
        }

        [Fact]
        public void RefusedConnectionIsReported()
        {
            // Nothing listens on the vision port of this loopback address.
            this.service.Connect("127.0.0.3");
            WaitFor(() => this.ErrorCount == 1);

            // GetBaseException unwraps the reported error down to the refused socket connection.
            Assert.IsType<SocketException>(Assert.Single(this.errors).GetBaseException());
            Assert.False(this.service.IsConnected);
        }

        // The stand-in serves one client at a time.
        public void Dispose()
        {
            this.service.Disconnect();
        }

        private int ErrorCount
        {
            get { lock (this.errors) return this.errors.Count; }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // SpinUntil returns false on timeout, so a missed condition fails the test instead of
            // hanging it.
            Assert.True(SpinWait.SpinUntil(condition, Timeout));
        }
    }
}
