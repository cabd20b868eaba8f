/*
 * Base wizard step for teaching one robot location. The location is reached only through the
 * readLocation and writeLocation delegates, so derived steps bind it to whichever property they
 * teach. While the step is selected, a background monitor keeps CurrentPosition filled from the
 * robot driver. The record command copies the robot's current pose into the taught location, and
 * Next is allowed once that location reads back non-null.
 */
using System;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepStaticPositionTeach : StepBase
    {
        private readonly INotificationService notificationService;
        private readonly IRobotProcessDriver robotProcessDriver;
        /// <summary>
        /// Called on every access to TaughtLocation, so the value comes from the bound property and
        /// not from a copy held here.
        /// </summary>
        private readonly Func<GplTransform> readLocation;
        private readonly Action<GplTransform> writeLocation;
        private readonly BackgroundMonitor backgroundMonitor;
        private GplTransform currentPosition;

        /// <summary>
        /// Computed, so it raises no change notification of its own. OnRecordPosition raises it by
        /// name after writing.
        /// </summary>
        public GplTransform TaughtLocation => readLocation();

        public GplTransform CurrentPosition
        {
            get => currentPosition;

            set => UpdateValue(value, ref currentPosition);
        }

        public DelegateCommand RecordPositionCommand { get; private set; }

        /// <summary>
        /// Translates the four text keys after the chained constructors have run with the default
        /// template.
        /// </summary>
        public StepStaticPositionTeach(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver, string titleKey,
            string tocKey, string instructionsKey, string detailsKey,
            Func<GplTransform> readLocation, Action<GplTransform> writeLocation) :
            this(languageService, logService, notificationService, robotProcessDriver, readLocation,
                writeLocation)
        {
            Title = Translate(titleKey);
            TableOfContentsTitle = Translate(tocKey);
            Instructions = Translate(instructionsKey);
            Details = Translate(detailsKey);
        }

        /// <summary>
        /// Uses StepStaticPositionTeachTemplate. Derived steps that need another view call the
        /// constructor that takes a template name.
        /// </summary>
        public StepStaticPositionTeach(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver,
            Func<GplTransform> readLocation, Action<GplTransform> writeLocation) :
            this(languageService, logService, notificationService, robotProcessDriver, readLocation, writeLocation,
                "StepStaticPositionTeachTemplate")
        {
        }

        public StepStaticPositionTeach(ILanguageService languageService, ILogService logService,
            INotificationService notificationService, IRobotProcessDriver robotProcessDriver,
            Func<GplTransform> readLocation, Action<GplTransform> writeLocation, string templateName) :
            base(languageService, logService, templateName)
        {
            this.notificationService = notificationService;
            this.robotProcessDriver = robotProcessDriver;
            this.readLocation = readLocation;
            this.writeLocation = writeLocation;
            IsPreviousAvailable = true;
            IsNextAvailable = false;

            // The monitor calls OnMonitorRobotPosition, and it is started and stopped together
            // with selection.
            backgroundMonitor = new BackgroundMonitor(logService, OnMonitorRobotPosition);

            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // record position commands
            RecordPositionCommand = new DelegateCommand(OnRecordPosition, CanRecordPosition);
            // Failures the command reports through ErrorDetected are shown as error messages by
            // the notification service.
            RecordPositionCommand.ErrorDetected += (sender, ex) => ShowError(ex);
        }

        private void OnMonitorRobotPosition()
        {
            // Only the pose is used, and the second output of GetPosition is discarded.
            robotProcessDriver.GetPosition(out var pose, out _);
            CurrentPosition = pose;
        }

        private bool CanRecordPosition()
        {
            // Recording is offered only while the robot process driver reports itself active.
            return robotProcessDriver.IsActive;
        }

        private void OnRecordPosition()
        {
            robotProcessDriver.GetPosition(out var pose, out _);
            writeLocation(pose);
            // Next depends on the value read back through readLocation, not on the pose just
            // written.
            IsNextAvailable = TaughtLocation != null;
            OnPropertyChanged("TaughtLocation");
        }

        private void ShowError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        protected override void OnSelected()
        {
            backgroundMonitor.Start();
            // Recomputed on each selection, so a location taught earlier or already present in the
            // bound property enables Next at once.
            IsNextAvailable = TaughtLocation != null;
            base.OnSelected();
        }
        protected override void OnUnselected()
        {
            // Stopping here ends position updates while another step is shown.
            backgroundMonitor.Stop();
            base.OnUnselected();
        }
    }
}
