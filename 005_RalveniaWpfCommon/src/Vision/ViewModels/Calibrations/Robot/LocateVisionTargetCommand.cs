/*
 * Runs the configured vision process on the vision engine and stores the one target it finds as
 * the taught vision position. Execution goes through BackgroundCommandBase. OnExecute first
 * records the tool's result counter, then starts the process. It then waits for the engine to stop
 * running and for the counter to change. Finally it turns the single result into a GplLocation and
 * writes it back into the shared settings.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot
{
    internal class LocateVisionTargetCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly RobotToCameraCalibrationSettings settings;

        public LocateVisionTargetCommand(ILogService logService, ILanguageService languageService, 
            IVisionEngineClientService communicationService, RobotToCameraCalibrationSettings settings) : base(logService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.settings = settings;
        }


        protected override bool OnCanExecute()
        {
            // The IsRunning check keeps a second run from starting while one is still in progress.
            return communicationService.IsConnected && settings.VisionTool != null && !IsRunning;
        }

        protected override void OnExecute()
        {
            var tool = settings.VisionTool;
            var visionProcess = settings.VisionProcess;

            // The counter is taken before the run so that the later wait can tell fresh results
            // from results left over from an earlier run.
            var prevCounter = tool.ResultsCounter;
            communicationService.RunVisionProcess(visionProcess.ProcessName);

            // This waits up to 15000 ms for the process to finish, then up to 1000 ms more for the
            // tool to publish new results.
            WaitCondition(() => !communicationService.IsRunning, 15000);
            WaitCondition(() => tool.ResultsCounter != prevCounter, 1000);
            // The code needs exactly one result: both no target and several targets raise the
            // translated error, and the settings stay unchanged.
            if (tool.Results.Length != 1)
                throw new InvalidOperationException(Translate("PV_RobotVisionCalibration_VisionTargetNotFound"));
            var result = tool.Results.First();

            // Width and Height both take TargetSize, and the radius is half of it; for example, a
            // TargetSize of 7 gives a TargetRadius of 3.5, because 2d makes the division
            // floating-point.
            var location = new GplLocation
            {
                X = result.XPosition,
                Y = result.YPosition,
                Roll = result.ThetaPosition,
                Width = settings.TargetSize,
                Height = settings.TargetSize,
                TargetRadius = settings.TargetSize / 2d,
            };
            settings.CurrentTaughtVisionPosition = location;
        }


        private string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }
    }
}
