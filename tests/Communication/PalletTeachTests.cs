using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Communication.Processes.Robot.PalletTeach;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>
    /// The pallet teach process on the simulated robot the wizard falls back to without a controller.
    /// </summary>
    public class PalletTeachTests
    {
        [Fact]
        public void PalletOfSeveralLayersIsTaughtCalculatedAndCommitted()
        {
            var logService = new LogService();
            var robot = new RobotDescriptorContext(new KinematicService());
            // A frame of 3 rows, 2 columns and 4 layers; Initialize must pick the
            // three-dimensional mode for it.
            var frame = new FrameData("Main.gpl") { Name = "Pallet", FrameType = FrameType.PalletFrame, PalletMaxRows = 3, PalletMaxColumns = 2, PalletMaxLayers = 4 };
            var process = new PalletTeachProcess(new LanguageService(logService), logService, new RobotProcessVirtualDriver(robot), new GplProjectData[] { frame }, frame);
            process.Initialize();
            Assert.Equal(PalletTeachMode.ThreeDimensionalPallet, process.Settings.Mode);

            // Only z changes for +Z, only the shoulder for +X and only the elbow for +Y, so each
            // axis is taught from the origin.
            Teach(robot, process.RecordOriginCommand, 300.0, 20.0, 70.0);
            Teach(robot, process.RecordPositiveXCommand, 300.0, 30.0, 70.0);
            Teach(robot, process.RecordPositiveYCommand, 300.0, 20.0, 80.0);
            Teach(robot, process.RecordPositiveZCommand, 350.0, 20.0, 70.0);
            // Calculation becomes executable only once all four points are recorded.
            Assert.True(process.CalculatePalletCommand.CanExecute());
            process.CalculatePalletCommand.Execute();
            Assert.True(process.IsComplete);

            process.CommitResultsCommand.Execute();
            Assert.Equal(4, frame.PalletMaxLayers);
            // Layer pitch is z travel over layer gaps: (350 - 300) / (4 - 1) = 16.667, to 3
            // decimals.
            Assert.Equal(50.0 / 3.0, frame.PalletPitchLayer, 3);
        }

        private static void Teach(RobotDescriptorContext robot, ReadRobotPositionCommand record, double z, double shoulder, double elbow)
        {
            // The virtual driver reads this context, so the position must be set before the record
            // command runs.
            robot.RobotPosition = new GplJointPosition(z, shoulder, elbow, -30.0, 100.0);
            record.Execute();
            // Recording runs in the background; this polls up to 200 x 10 ms = 2 s and does not
            // fail itself if it is still running.
            for (int i = 0; i < 200 && record.IsRunning; i++)
                Thread.Sleep(10);
        }
    }
}
