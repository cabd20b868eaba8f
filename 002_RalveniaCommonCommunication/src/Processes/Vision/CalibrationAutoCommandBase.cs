using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    /// <summary>
    /// Represents the base class for abstract OTF calibration commands.
    /// </summary>
    public abstract class CalibrationAutoCommandBase : BackgroundCommandBase
    {
        /// <summary>
        /// Upper bound passed to the bottom-filling buffer that holds the calibration log, so a
        /// long run cannot grow the log without limit.
        /// </summary>
        private const int MaxMessageLength = 15000;

        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        private readonly Ralvenia.Common.Communication.Util.BottomFillAutomaticStringBuffer messageLog;
        private string lastLogMessage;

        private bool isCalibrated;
        private int calibrationProgress = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationAutoCommandBase"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="languageService">The language service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot communication service.</param>
        public CalibrationAutoCommandBase(
            ILogService logService,
            ILanguageService languageService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService)
            : base(logService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // Subscribed for the whole lifetime of the command, unlike ErrorDetected, which is
            // only attached while a calibration runs.
            this.robotCommService.OutputGplEvent += this.RobotCommService_OutputGplEvent;

            this.messageLog = new Ralvenia.Common.Communication.Util.BottomFillAutomaticStringBuffer(MaxMessageLength);

            this.IsCalibrated = false;
            this.LastLogMessage = string.Empty;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the calibration is currently aborted. Returns true while the running calibration process is currently being aborted.
        /// </summary>
        public bool AbortCalibration { get; set; }

        /// <summary>
        /// Gets a value indicating whether the calibration is currently calibrated.
        /// </summary>
        public bool IsCalibrated
        {
            get => this.isCalibrated;
            protected set
            {
                // Raise change notifications only on a real change so bound views are not
                // refreshed needlessly.
                if (this.isCalibrated != value)
                {
                    this.isCalibrated = value;
                    this.OnPropertyChanged(nameof(this.IsCalibrated));
                }
            }
        }

        /// <summary>
        /// Gets the log output of the current calibration processing. The log is only active while a calibration is running.
        /// </summary>
        public string MessageLog => this.messageLog.ToString();

        /// <summary>
        /// Gets the last log message of the current calibration processing.
        /// </summary>
        public string LastLogMessage
        {
            get => this.lastLogMessage;
            set
            {
                if (this.lastLogMessage != value)
                {
                    this.lastLogMessage = value;
                    this.OnPropertyChanged(nameof(this.LastLogMessage));
                }
            }
        }

        /// <summary>
        /// Gets the progress level of the current calibration within the range [0, 100] percent.
        /// </summary>
        public int ProgressLevel
        {
            get => this.calibrationProgress;
            protected set
            {
                if (this.calibrationProgress != value)
                {
                    this.calibrationProgress = value;
                    this.OnPropertyChanged(nameof(this.ProgressLevel));
                    // ProgressPercentage is derived from ProgressLevel and has no setter, so it
                    // must be announced here as well.
                    this.OnPropertyChanged(nameof(this.ProgressPercentage));
                }
            }
        }

        /// <summary>
        /// Gets the progress percentage of the current calibration process within the range [0.0, 1.0].
        /// </summary>
        public double ProgressPercentage => this.ProgressLevel / 100.0;

        protected override bool OnCanExecute()
        {
            // Both the vision engine and the robot controller must be connected, and a second run
            // may not start while one is active.
            return this.communicationService.IsConnected
                && this.robotCommService.IsConnected
                && !this.IsRunning;
        }

        protected override void OnExecute()
        {
            // Reset all run state first so nothing from a previous run, such as an old abort flag
            // or progress, is carried over.
            this.IsCalibrated = false;
            this.LastLogMessage = string.Empty;
            this.ProgressLevel = 0;
            this.AbortCalibration = false;

            // An error from the robot only sets the abort flag while this run is active; the
            // handler is always removed in the finally block.
            this.robotCommService.ErrorDetected += this.RobotCommService_ErrorDetected;
            try
            {
                this.DoCalibration();
            }
            catch (Exception)
            {
                // A failed run reports no partial progress; the exception is rethrown so the base
                // command can still report it.
                this.ProgressLevel = 0;
                throw;
            }
            finally
            {
                this.robotCommService.ErrorDetected -= this.RobotCommService_ErrorDetected;
                // An aborted run also resets progress to zero, even when DoCalibration returned
                // normally.
                if (this.AbortCalibration)
                {
                    this.ProgressLevel = 0;
                }
            }
        }

        /// <summary>
        /// Executes the specific calibration process.
        /// </summary>
        protected abstract void DoCalibration();

        /// <summary>
        /// Posts a message to the logging system of the calibration process.
        /// </summary>
        /// <param name="message">The log message to post.</param>
        /// <param name="clearAll">Clears all existing log messages of the current calibration process.</param>
        protected void PostMessage(string message, bool clearAll = false)
        {
            // LastLogMessage is always replaced, including when clearAll empties the log.
            this.LastLogMessage = message;

            if (clearAll)
            {
                this.messageLog.Clear();
            }

            this.messageLog.Add(message, true);

            // MessageLog is computed from the buffer, so the change has to be announced by hand.
            this.OnPropertyChanged(nameof(this.MessageLog));
        }

        private void UpdateProgressDisplay(string message)
        {
            // Progress text that is not an integer is ignored and the previous level is kept. The
            // value is not clamped to [0, 100].
            if (!int.TryParse(message, out int progressLevel))
            {
                return;
            }

            this.ProgressLevel = progressLevel;
        }

        #region Language Handling

        /// <summary>
        /// Translates the specified key into the language translation.
        /// </summary>
        /// <param name="key">The key to translate.</param>
        /// <returns>The specified translated text.</returns>
        protected string Translate(string key)
        {
            return this.languageService.GetLanguageText(key);
        }

        #endregion

        #region Internal Event Handling

        private void RobotCommService_OutputGplEvent(string text)
        {
            // Robot output carries prefixes: "[S]" marks a status message for the log and "[PI]"
            // marks a progress value. Text without either prefix is dropped.
            if (text.StartsWith("[S]"))
            {
                text = text.Substring("[S]".Length);
                this.PostMessage(text);
            }

            // This check runs on the text left after any "[S]" prefix was removed, so "[S][PI]50"
            // is logged as "[PI]50" and also sets progress to 50.
            if (text.StartsWith("[PI]"))
            {
                text = text.Substring("[PI]".Length);
                this.UpdateProgressDisplay(text);
            }
        }

        private void RobotCommService_ErrorDetected(Exception obj)
        {
            // Only the flag is set here; DoCalibration has to poll AbortCalibration in order to
            // stop.
            this.AbortCalibration = true;
        }

        #endregion
    }
}
