using System;
using System.IO;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Communication.Protocols.TCS;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Devices
{
    /// <summary>The controller jobs, through the managers, against the stand-in controller.</summary>
    [Collection("Devices")]
    public class ControllerJobsTests
    {
        private readonly DeviceFixture fixture;

        public ControllerJobsTests(DeviceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ConnectReadsNameVersionAndRobots()
        {
            using (var session = new ControllerSession(fixture))
            {
                ConnectionManager connection = session.Connection;
                ControllerSession.Wait(() => connection.RobotDescriptors.Length == 1);

                Assert.Equal("Stand-in Controller", connection.ControllerName);
                Assert.Equal("2.170", connection.ControllerVersion);
                Assert.Equal("127.0.0.2", connection.VisionAddress);
                RobotDescriptor robot = connection.RobotDescriptors[0];
                Assert.Equal("Robot 1", robot.RobotName);
                Assert.Equal(KinematicModel.PRRR, robot.KinematicModel);
                Assert.Equal(5, robot.JointCount);
            }
        }

        [Fact]
        public void ProjectLoadedStartedAndStoppedWithBreakpointListed()
        {
            using (var session = new ControllerSession(fixture))
            {
                session.LoadProject("Exec");
                ExecutionManager execution = session.Add(new ExecutionManager(session.LanguageService, session.LogService, session.Controller));

                execution.SetBreakpoints("Exec", "Main.gpl", new[] { 2 });
                ControllerSession.Wait(() => execution.Breakpoints.Any(b => b.ProjectName == "Exec"));
                BreakpointInfo breakpoint = execution.Breakpoints.Single(b => b.ProjectName == "Exec");
                Assert.Equal("Main.gpl", breakpoint.FileName);
                Assert.Equal(2, breakpoint.FileLine);

                execution.RunProject("Exec", false);
                ControllerSession.Wait(() => execution.IsProjectRunning("Exec"));
                execution.ExecutionState.GetThreadSource("Exec", out string project, out string file, out _);
                Assert.Equal("Exec", project);
                Assert.Equal("Main.gpl", file);

                execution.StopProject("Exec");
                ControllerSession.Wait(() => !execution.IsProjectRunning("Exec") && execution.ExecutionState.ThreadNames.Contains("Exec"));
                Assert.Equal(GplThreadState.Idle, execution.ExecutionState.GetThreadState("Exec"));
            }
        }

        [Fact]
        public void StartedProjectShowsOutputEvent()
        {
            using (var session = new ControllerSession(fixture))
            {
                session.LoadProject("Talk");
                int eventClients = fixture.Devices.Controller.EventClientCount;
                OutputManager output = session.Add(new OutputManager(session.LanguageService, session.LogService, session.Controller));
                ExecutionManager execution = session.Add(new ExecutionManager(session.LanguageService, session.LogService, session.Controller));
                ControllerSession.Wait(() => fixture.Devices.Controller.EventClientCount > eventClients);

                execution.RunProject("Talk", false);
                ControllerSession.Wait(() => output.Output.Contains("Thread Talk started"));
                execution.StopProject("Talk");
                ControllerSession.Wait(() => output.Output.Contains("Thread Talk stopped"));
                Assert.True(output.ProgramMessageCount >= 2);
            }
        }

        [Fact]
        public void PoweredHomedRobotJogsAnAxisAndPositionMoves()
        {
            using (var session = new ControllerSession(fixture))
            {
                JogControlManager jog = PoweredHomedJointJog(session);
                double joint = jog.JointPosition[0];
                double z = jog.CartesianPosition.Z;

                jog.JogStart_PositiveDirection();
                ControllerSession.Wait(() => jog.JointPosition[0] > joint + 1.0);
                jog.JogStop();
                ControllerSession.Wait(() => jog.CartesianPosition.Z > z);

                jog.DisablePower();
                ControllerSession.Wait(() => jog.PowerStatus != PowerAutoExecStates.GPLReady);
            }
        }

        [Fact]
        public void DisablingTheJogManagerStopsARunningJog()
        {
            using (var session = new ControllerSession(fixture))
            {
                JogControlManager jog = PoweredHomedJointJog(session);
                double joint = jog.JointPosition[0];

                jog.JogStart_PositiveDirection();
                ControllerSession.Wait(() => jog.JointPosition[0] > joint + 1.0);
                jog.Disable();
                Assert.True(session.Controller.DataLoggingInfo.GetJointPosition(1, out GplJointPosition stopped));
                System.Threading.Thread.Sleep(1000);
                Assert.True(session.Controller.DataLoggingInfo.GetJointPosition(1, out GplJointPosition later));
                Assert.Equal(stopped[0], later[0]);
            }
        }

        /// <summary>
        /// A jog manager on the session's controller, with power on, the robot homed and the
        /// first axis selected in joint mode.
        /// </summary>
        private static JogControlManager PoweredHomedJointJog(ControllerSession session)
        {
            JogControlManager jog = session.Add(new JogControlManager(session.LanguageService, session.LogService,
                new JogControllerDriver(session.LanguageService, session.Controller), session.Controller));
            ControllerSession.Wait(() => jog.AvailableRobots.Length == 1 && jog.JointPositions.Length == 1);
            jog.EnablePower();
            ControllerSession.Wait(() => jog.PowerStatus == PowerAutoExecStates.GPLReady);
            jog.HomeRobot();
            ControllerSession.Wait(() => jog.IsHomed);
            jog.SetJointMode();
            ControllerSession.Wait(() => jog.ActiveJogMode == JogMode.Joint);
            jog.SelectedAxisIndex = 0;
            return jog;
        }

        [Fact]
        public void OutputSetIsReadBack()
        {
            using (var session = new ControllerSession(fixture))
            {
                IOControlManager io = session.Add(new IOControlManager(session.LanguageService, session.LogService, session.Controller));
                ControllerSession.Wait(() => io.ConfiguredDigitalOutputs.Any(s => s.Number == 3));

                io.ChangeSignalState(3, true);
                ControllerSession.Wait(() => io.DigitalOutputs.Single(s => s.Number == 3).IsOn);
                io.ChangeSignalState(3, false);
                ControllerSession.Wait(() => !io.DigitalOutputs.Single(s => s.Number == 3).IsOn);
            }
        }

        [Fact]
        public void OutputsOfABlockTheControllerRefusesAreLeftAsTheyWere()
        {
            using (var session = new ControllerSession(fixture))
            {
                var outputs = new[] { new DigitalSignal(2001, 1) };
                session.Controller.DigitalIOInfo.UpdateDigitalOutputs(DigitalIOInformation.EIP_SIGNALS, outputs);
                Assert.Equal(1, outputs[0].CurrentValue);
            }
        }

        [Fact]
        public void ControllerFilesListedUploadedDownloadedAndBackedUp()
        {
            using (var session = new ControllerSession(fixture))
            {
                FileManager files = new FileManager(session.LanguageService, session.LogService);
                var connection = new GplFileManagerConnection(session.LanguageService, "Common_FileManager_Controller", session.Controller);
                files.AddConnection(connection);
                session.Add(files);

                string local = Path.Combine(session.Folder, "note.txt");
                File.WriteAllText(local, "stand-in note");
                session.Controller.FileSystem.PutFile(local, "/flash/pv", "note.txt");

                files.Navigate("/flash/pv");
                ControllerSession.Wait(() => connection.Folder == "/flash/pv" && connection.Files.Any(f => f.EntryName == "note.txt"));

                string download = Path.Combine(session.Folder, "Download");
                files.TransferFile(connection.Files.Single(f => f.EntryName == "note.txt"), download);
                ControllerSession.Wait(() => File.Exists(Path.Combine(download, "note.txt")) && !files.IsBackgroundExecuting);
                Assert.Equal("stand-in note", File.ReadAllText(Path.Combine(download, "note.txt")));

                string backup = Path.Combine(session.Folder, "Backup");
                bool done = false;
                files.PerformBackup(backup, () => done = true);
                ControllerSession.Wait(() => done);
                Assert.True(File.Exists(Path.Combine(backup, "Manifest.xml")));
                Assert.Equal("stand-in note", File.ReadAllText(Path.Combine(backup, "pv", "note.txt")));
            }
        }

        [Fact]
        public void FolderNavigationsShowTheFolderAskedLast()
        {
            using (var session = new ControllerSession(fixture))
            {
                FileManager files = new FileManager(session.LanguageService, session.LogService);
                var connection = new GplFileManagerConnection(session.LanguageService, "Common_FileManager_Controller", session.Controller);
                files.AddConnection(connection);
                session.Add(files);

                // Navigations run in the order asked, so the listing ends on the last folder each round.
                string[] folders = { "/flash/config", "/flash/sys", "/flash/projects", "/flash/pv" };
                for (int round = 0; round < 10; round++)
                {
                    foreach (string folder in folders)
                        files.Navigate(folder);
                    ControllerSession.Wait(() => !files.IsBackgroundExecuting);
                    Assert.Equal("/flash/pv", connection.Folder);
                }
            }
        }

        [Fact]
        public void DataLogConfiguredTriggeredAndTransferredIsRead()
        {
            using (var session = new ControllerSession(fixture))
            {
                string configurations = Directory.CreateDirectory(Path.Combine(session.Folder, "DataLogs")).FullName;
                string cache = Directory.CreateDirectory(Path.Combine(session.Folder, "DataLogCache")).FullName;
                var settings = new SettingsService(new SettingsFilePersister(Path.Combine(session.Folder, "settings.xml")));
                DataLogManager logs = session.Add(new DataLogManager(session.LanguageService, session.LogService, settings, session.Controller, configurations, cache));
                DataLog log = null;
                logs.DataLogDetected += (sender, e) => log = e.DataLog;
                ControllerSession.Wait(() => logs.ActiveConfiguration.CollectionElements.Length == 15);
                Assert.True(session.Controller.DataLoggingInfo.GetJointPosition(1, out GplJointPosition joints));

                DataLoggerCollectionElement element = logs.ActiveConfiguration.CollectionElements[0];
                element.DatabaseCollectionID = ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm;
                element.Unit = 1;
                element.Array = 2;
                DataLoggerTriggerConfiguration trigger = logs.ActiveConfiguration.TriggerConfiguration;
                trigger.IntervalTime = 0.01;
                trigger.MaxSaveTime = 5;
                trigger.Comment = "Joint 2";
                logs.ApplyParameters();
                ControllerSession.Wait(() => !logs.IsBackgroundExecuting);
                logs.PrimeTrigger();
                ControllerSession.Wait(() => logs.Status.NumberOfRecordsInBuffer >= 3);
                logs.StopCollection();
                ControllerSession.Wait(() => !logs.Status.IsActive);

                logs.PullDataLog();
                ControllerSession.Wait(() => log != null);
                Assert.Equal("Joint 2", log.Comment);
                Assert.True(log.NumberOfSamples >= 3);
                DataType data = Assert.Single(log.DataTypes);
                Assert.Contains(nameof(ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm), data.Description);
                Assert.All(data.Data, value => Assert.Equal(joints[1], value.Value, 3));
            }
        }

        [Fact]
        public void DataLogConfigurationNameWithAccentsIsLoadedAsSaved()
        {
            using (var session = new ControllerSession(fixture, connect: false))
            {
                string configurations = Directory.CreateDirectory(Path.Combine(session.Folder, "DataLogs")).FullName;
                var settings = new SettingsService(new SettingsFilePersister(Path.Combine(session.Folder, "settings.xml")));
                new DataLogManager(session.LanguageService, session.LogService, settings, session.Controller, configurations, session.Folder)
                    .AddNewConfiguration(new DataLogConfiguration { Name = "Café" });

                var reloaded = new DataLogManager(session.LanguageService, session.LogService, settings, session.Controller, configurations, session.Folder);
                Assert.Equal("Café", Assert.Single(reloaded.AvailableConfigurations).Name);
            }
        }

        [Fact]
        public void DisconnectWhileLoggingWithAutoLoadPullsNoLog()
        {
            using (var session = new ControllerSession(fixture))
            {
                string configurations = Directory.CreateDirectory(Path.Combine(session.Folder, "DataLogs")).FullName;
                var settings = new SettingsService(new SettingsFilePersister(Path.Combine(session.Folder, "settings.xml")));
                DataLogManager logs = session.Add(new DataLogManager(session.LanguageService, session.LogService, settings, session.Controller, configurations, session.Folder));
                ControllerSession.Wait(() => logs.ActiveConfiguration.CollectionElements.Length == 15);
                DataLoggerCollectionElement element = logs.ActiveConfiguration.CollectionElements[0];
                element.DatabaseCollectionID = ParameterDatabase.HomingAndJogging_ActualJointAnglesInDegOrMm;
                element.Unit = 1;
                logs.ActiveConfiguration.TriggerConfiguration.MaxSaveTime = 5;
                logs.AutoLoadWhenComplete = true;
                logs.ApplyParameters();
                ControllerSession.Wait(() => !logs.IsBackgroundExecuting);
                logs.PrimeTrigger();
                ControllerSession.Wait(() => logs.Status.IsActive && !logs.IsBackgroundExecuting);

                Exception error = null;
                logs.ErrorDetected += ex => error = ex;
                session.Controller.Disconnect();
                ControllerSession.Wait(() => !logs.IsBackgroundExecuting);
                Assert.Null(error);
            }
        }

        [Fact]
        public void TerminalCommandShowsReply()
        {
            using (var session = new ControllerSession(fixture))
            {
                string macros = Directory.CreateDirectory(Path.Combine(session.Folder, "TCS")).FullName;
                TCSManager tcs = session.Add(new TCSManager(session.LanguageService, session.LogService, session.Controller,
                    new TCSConnection(session.LogService, 10000, 10100), macros));
                // The history changes on the manager's thread under the lock its views take.
                bool locked = false;
                tcs.CommandHistory.CollectionChanged += (sender, e) => locked = System.Threading.Monitor.IsEntered(tcs.SyncRoot);

                tcs.CommandText = "version";
                tcs.SendCommand();
                ControllerSession.Wait(() => !string.IsNullOrEmpty(tcs.CommandResponse));
                Assert.Equal("0 2.170", tcs.CommandResponse);
                Assert.Contains("version", tcs.CommandHistory);
                Assert.True(locked);
            }
        }

        [Fact]
        public void UnknownCommandShowsErrorStatus()
        {
            using (var session = new ControllerSession(fixture))
            {
                string macros = Directory.CreateDirectory(Path.Combine(session.Folder, "TCS")).FullName;
                TCSManager tcs = session.Add(new TCSManager(session.LanguageService, session.LogService, session.Controller,
                    new TCSConnection(session.LogService, 10000, 10100), macros));
                tcs.CommandText = "fly 1";
                tcs.SendCommand();
                ControllerSession.Wait(() => !string.IsNullOrEmpty(tcs.CommandResponse));
                Assert.Equal("-2805", tcs.CommandResponse);

                ExecutionManager execution = session.Add(new ExecutionManager(session.LanguageService, session.LogService, session.Controller));
                execution.CompileProject("Missing");
                ControllerSession.Wait(() => !execution.IsBackgroundExecuting);
                Assert.Contains(session.Controller.SystemInfo.GetErrorMessages(), m => m.Contains("Project not loaded"));
            }
        }

        [Fact]
        public void RefusedConnectionIsReported()
        {
            using (var session = new ControllerSession(fixture, connect: false))
            {
                Exception error = null;
                session.Connection.ErrorDetected += ex => error = ex;

                session.Connection.Connect("127.0.0.3");
                ControllerSession.Wait(() => error != null);
                Assert.False(session.Controller.IsActive);
                Assert.IsType<System.Net.Sockets.SocketException>(error.GetBaseException());
            }
        }

        [Fact]
        public void ResetToolRestoresTheStartingPosition()
        {
            using (var session = new ControllerSession(fixture))
            {
                JogControlManager jog = session.Add(new JogControlManager(session.LanguageService, session.LogService,
                    new JogControllerDriver(session.LanguageService, session.Controller), session.Controller));
                SetToolManager tool = session.Add(new SetToolManager(session.LanguageService, session.LogService, session.Controller,
                    new SetToolControllerDriver(session.LanguageService, new RobotDescriptorContext(new KinematicService()), session.Controller, null, null, null)));
                ControllerSession.Wait(() => jog.JointPositions.Length == 1);
                double start = jog.CartesianPosition.Z;

                tool.SetTool(new GplTransform(0, 0, 75));
                ControllerSession.Wait(() => jog.CartesianPosition.Z != start);
                double withTool = jog.CartesianPosition.Z;
                tool.ResetTool();
                ControllerSession.Wait(() => jog.CartesianPosition.Z != withTool);
                Assert.Equal(start, jog.CartesianPosition.Z, 3);
            }
        }

        [Fact]
        public void FlashRepositoryListsFlashProjectsWithoutTheMemoryArea()
        {
            using (var session = new ControllerSession(fixture))
            {
                ProjectManager projects = session.Projects();
                ProjectRepository flash = projects.Repositories.Single(r => r.Source == ProjectSource.RemoteFlash);
                projects.CreateNewProject(flash, "OnFlash");
                projects.RefreshRepository(flash);
                ControllerSession.Wait(() => !projects.IsBackgroundExecuting);

                Assert.Contains(flash.Projects, p => p.Name == "OnFlash");
                Assert.DoesNotContain(flash.Projects, p => p.Name == "memory");
            }
        }
    }
}
