/*
 * Backs one taught pallet point (origin, +X, +Y or +Z) as a wizard step, reaching the stored
 * transform and its source location only through delegates supplied by its owner. The record
 * command is supplied from outside, and its IsRunning changes trigger a deferred refresh of Next
 * availability, jog commands and bound properties. Jog commands hand the source location and
 * taught transform to the shared JogToManager. While selected, the step holds a JogToManager
 * reference and mirrors its status message; unselecting releases both and clears the message.
 */
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach.Steps
{
    class StepPalletTeachLocation : StepBase
    {
        private readonly JogToManager jogToManager;
        /// <summary>
        /// Returns null when the point has no source location, which disables both jog commands.
        /// </summary>
        private readonly Func<LocationData> sourceLocationProvider;
        private readonly Func<GplTransform> readValue;
        private readonly Action<GplTransform> writeValue;
        /// <summary>
        /// Baseline for UpdateUI's distance test; a point still equal to a freshly constructed
        /// transform counts as untaught.
        /// </summary>
        private readonly GplTransform emptyTransform;

        /// <summary>
        /// Token for the reference held between OnSelected and OnUnselected.
        /// </summary>
        private Guid jogToManagerReference;

        private string jogStatusMessage;

        public ReadRobotPositionCommand TeachCommand
        {
            get; private set;
        }

        /// <summary>
        /// Re-evaluated on each read, so UpdateUI raises a change notification for it explicitly.
        /// </summary>
        public bool CanJog => sourceLocationProvider() != null;

        public DelegateCommand JogToCommand
        {
            get; private set;
        }

        public DelegateCommand JogApproachCommand
        {
            get; private set;
        }

        public DelegateCommand JogStopCommand
        {
            get; private set;
        }

        public string JogStatusMessage
        {
            get => jogStatusMessage;
            set
            {
                UpdateValue(value, ref jogStatusMessage);
            }
        }

        /// <summary>
        /// Not stored here; get and set go straight to the owner's settings.
        /// </summary>
        public GplTransform TaughtLocation
        {
            get => readValue();
            set => writeValue(value);
        }

        public StepPalletTeachLocation(ILanguageService languageService, ILogService logService, JogToManager jogToManager,
            ReadRobotPositionCommand teachCommand, Func<LocationData> sourceLocationProvider, Func<GplTransform> readValue, Action<GplTransform> writeValue) :
            base(languageService, logService, "StepPalletTeachLocationTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;
            this.jogToManager = jogToManager;
            TeachCommand = teachCommand;
            this.sourceLocationProvider = sourceLocationProvider;
            this.readValue = readValue;
            this.writeValue = writeValue;
            emptyTransform = new GplTransform();

            Instructions = Translate("CALVOBEX_Step_StepPalletTeachLocation_Instructions");
            Details = Translate("CALVOBEX_Step_StepPalletTeachLocation_Details");

            JogToCommand = new DelegateCommand(OnJogTo, () => CanJog);

            JogApproachCommand = new DelegateCommand(OnJogApproach, () => CanJog);

            JogStopCommand = new DelegateCommand(OnJogStop);

            // Only IsRunning changes are acted on, e.g. when a recording finishes and the taught
            // transform may have changed.
            TeachCommand.PropertyChanged += TeachCommand_PropertyChanged;
        }

        private void TeachCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(() => UpdateUI());
            }
        }

        /// <summary>
        /// Attached only while the step is selected.
        /// </summary>
        private void JogToManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StatusMessage")
            {
                BeginInvoke(() => UpdateStatusMessage());
            }
        }

        private void OnJogTo()
        {
            var sourceLocation = sourceLocationProvider();
            if (sourceLocation == null)
            {
                return;
            }

            // The destination and resolved position are set before each start, since the manager
            // is shared with the other location steps.
            jogToManager.Destination = sourceLocation;
            jogToManager.ResolvedCartesianPosition = TaughtLocation;
            jogToManager.JogStart();
        }

        private void OnJogApproach()
        {
            var sourceLocation = sourceLocationProvider();
            if (sourceLocation == null)
            {
                return;
            }

            jogToManager.Destination = sourceLocation;
            jogToManager.ResolvedCartesianPosition = TaughtLocation;
            // Same setup as OnJogTo, but it starts the manager's above-position jog instead of
            // JogStart.
            jogToManager.JogAboveStart();
        }

        private void OnJogStop()
        {
            jogToManager.JogStop();
        }

        private void UpdateUI()
        {
            // Next is enabled only when the taught point lies more than 0.1 from the empty
            // transform; a point still at that default gives 0 and keeps Next off.
            IsNextAvailable = GplTransform.DistanceBetween(emptyTransform, TaughtLocation) > .1;

            JogToCommand.RaiseCanExecuteChanged();
            JogApproachCommand.RaiseCanExecuteChanged();
            // Both properties are computed from delegates, so their bindings refresh only through
            // these explicit notifications.
            OnPropertyChanged(nameof(CanJog));
            OnPropertyChanged(nameof(TaughtLocation));
        }

        private void UpdateStatusMessage()
        {
            JogStatusMessage = jogToManager.StatusMessage;
        }

        /// <summary>
        /// The reference and listener are taken before UpdateUI so the step shows current state as
        /// soon as it is selected.
        /// </summary>
        protected override void OnSelected()
        {
            jogToManagerReference = jogToManager.GetReference();

            jogToManager.PropertyChanged += JogToManager_PropertyChanged;

            UpdateUI();
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            jogToManager.RemoveReference(jogToManagerReference);

            jogToManager.PropertyChanged -= JogToManager_PropertyChanged;
            // Cleared so a stale jog status is not shown the next time the step is selected.
            JogStatusMessage = string.Empty;

            base.OnUnselected();
        }
    }
}
