/*
 * Base class for vision location commands that collects progress text for display while a subclass
 * runs its location routine. It listens to the robot calibration service's GPL output, keeps only
 * lines carrying the [S] prefix, and appends them to a bounded log exposed through MessageLog with
 * change notification, just as PostMessage does. Each run clears the log before calling the
 * subclass's DoLocation.
 */
using System;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    public abstract class LocateTargetCommandBase : BackgroundCommandBase
    {
        /// <summary>
        /// Size limit passed to the log buffer when it is created.
        /// </summary>
        private const int MaxMessageLength = 15000;

        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly BottomFillAutomaticStringBuffer messageLog;

        /// <summary>
        /// Does the actual location work. It runs on each execute after the log is cleared, and it
        /// can call PostMessage to report progress.
        /// </summary>
        protected abstract void DoLocation();

        public string MessageLog
        {
            get { return this.messageLog.ToString(); }
        }

        public LocateTargetCommandBase(
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService) : base(logService)
        {
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // Subscribed for the lifetime of the command, so robot output reaches the log whenever
            // the event fires, also between runs.
            this.robotCommService.OutputGplEvent += RobotCommService_OutputGplEvent;

            this.messageLog = new BottomFillAutomaticStringBuffer(MaxMessageLength);
        }

        protected override bool OnCanExecute()
        {
            return this.communicationService.IsConnected && this.robotCommService.IsConnected && !this.IsRunning;
        }

        protected override void OnExecute()
        {
            this.messageLog.Clear();
            // Raised after clearing so that bound views drop the previous run's text before the
            // new run starts.
            this.OnPropertyChanged(nameof(this.MessageLog));

            this.DoLocation();
        }

        protected void PostMessage(string message, bool clearAll = false)
        {
            // clearAll lets a subclass start a fresh block of text in the middle of a run.
            if(clearAll)
            {
                this.messageLog.Clear();
            }
            this.messageLog.Add(message, true);
            this.OnPropertyChanged(nameof(this.MessageLog));
        }

        private void RobotCommService_OutputGplEvent(string text)
        {
            // Only output that begins with [S] is shown. For example, "[S]Found target" is logged
            // as "Found target", and any other line is dropped.
            if (text.StartsWith("[S]"))
            {
                text = text.Substring("[S]".Length);
                this.PostMessage(text, false);
            }
        }
    }
}
