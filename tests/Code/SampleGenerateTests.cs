using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.PickPlace;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Code
{
    /// <summary>
    /// The Pick and Place sample wizard's Generate, wired as App.xaml.cs wires it, on the offline
    /// robot drivers and a local repository.
    /// </summary>
    public class SampleGenerateTests
    {
        [Fact]
        public void PickPlaceGenerate_LeavesDataSequenceAndSceneFilesInTheRepository()
        {
            var context = new CodeTestContext();
            string root = CodeTestContext.TempFolder();
            var names = new GplNameService();
            var kinematics = new KinematicService();
            var robot = new RobotDescriptorContext(kinematics);
            var controller = new ControllerHelper(new Communications());
            var projects = new ProjectManager(context.Language, context.Log, new ProtectionService(), new MainModuleGenerator(), controller, Path.Combine(root, "Cache"), CodeTestContext.TempFolder());
            var sequences = new SequenceDataManager(context.Language, context.Log, names, context.Registry, new PlainFormatter(), new ModuleResourceFileHelper(),
                new GplProgramFileManager(context.Language, context.Log, projects, controller), projects, controller);
            var process = new PickPlaceApplicationSampleProcess(context.Language, context.Log, new RobotProcessVirtualDriver(robot), names, context.Registry,
                new ApplicationSampleProjectFileGenerator(context.Language, context.Log, names, context.Registry, kinematics), controller,
                new JogControlManager(context.Language, context.Log, new JogVirtualDriver(context.Log, context.Language, robot), controller),
                new JogToManager(context.Language, context.Log, controller, new JogToVirtualDriver(context.Language, new TrajectoryGenerator(kinematics), robot, () => 25)),
                projects, new GpoDataManager(context.Language, context.Log, projects, controller), sequences,
                new VisualDisplayDataManager(context.Language, context.Log, kinematics, new VisualResourceManager(context.Language, context.Log, root), projects, controller), 1);
            Exception error = null;
            // The captured exception becomes the failure message of the IsComplete assert.
            process.ErrorDetected += ex => error = ex;
            process.Initialize();
            var settings = process.Settings;
            settings.ProjectProperties.ProjectName = "Sample";
            // The destination is a local repository linked under the temporary root.
            settings.ProjectProperties.Destination = projects.LinkLocalRepository("Work", Path.Combine(root, "Repo"));
            settings.InitialPositionProperties.SafePosition = new GplTransform(300, 0, 200);
            settings.PickProperties.Position = new GplTransform(300, 100, 50);
            settings.PlaceProperties.Position = new GplTransform(300, -100, 50);

            // Generate runs in the background; polling stops after 600 × 50 ms = 30 s, and
            // IsComplete is checked either way.
            process.GenerateCommand.Execute();
            for (int i = 0; i < 600 && process.GenerateCommand.IsRunning; i++)
                Thread.Sleep(50);

            Assert.True(process.IsComplete, error?.ToString());
            GplProject project = settings.ProjectProperties.Destination.Projects.Single(p => p.Name == "Sample");
            // Main.gpl, which MainModuleGenerator writes into every new project, must not be among
            // the sample project's files.
            Assert.DoesNotContain(project.Files, f => f.Name == "Main.gpl");
            Assert.All(new[] { "GModule.gpo", "sequence.flow", "Project.scene" }, name => Assert.True(File.Exists(Path.Combine(project.SourcePath, name)), name));
        }

        /// <summary>Writes a project with one Main.gpl and an empty resource module, as the project templates do.</summary>
        private class MainModuleGenerator : IDefaultProjectGenerator
        {
            /// <summary>
            /// Creates the folder first, since the project directory may not exist yet.
            /// </summary>
            public void GenerateProjectFiles(string projectName, string directory)
            {
                Directory.CreateDirectory(directory);
                File.WriteAllText(Path.Combine(directory, "Main.gpl"), "Module " + projectName);
            }

            public string[] GenerateDefaultProjectFiles(GplFileType kind, GplProject project, string fileName) => new string[0];

            public string GenerateDefaultResourceFile() => "Module Resource\nEnd Module";
        }

        /// <summary>Leaves the text as it is.</summary>
        private class PlainFormatter : IGplFormatter
        {
            public string Format(string source) => source;

            /// <summary>
            /// trimEnd is ignored; the text is split on Environment.NewLine only.
            /// </summary>
            public string[] FormatLines(string source, bool trimEnd = true) => source.Split(Environment.NewLine);

            /// <summary>
            /// Only trailing whitespace is ignored when comparing.
            /// </summary>
            public bool AreEqual(string source1, string source2) => source1.TrimEnd() == source2.TrimEnd();
        }
    }
}
