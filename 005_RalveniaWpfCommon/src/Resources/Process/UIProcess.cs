/*
 * Runs an ordered list of steps as a wizard, with commands to move back and forward and to close
 * or cancel. Moving sets CurrentStep, whose setter unselects the step being left and then selects
 * the one being entered. Moving forward past the last step clears the current step and closes the
 * process with a true result, while cancel closes with false; the owner supplies the Close
 * callback that receives this result. Disposing unselects the current step, then disposes and
 * removes every step.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Process
{
    internal class UIProcess : ViewModelBase, IStepProvider
    {
        #region Private Fields

        private readonly INotificationService notificationService;

        private StepBase currentStep;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Set by the owner; close passes true and cancel passes false, and nothing happens when it
        /// is unset.
        /// </summary>
        public Action<bool> Close { get; set; }

        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        public DelegateCommand PreviousStepCommand { get; private set; }
        public DelegateCommand NextStepCommand { get; private set; }

        public ExtendedObservableCollection<StepBase> ProcessSteps { get; private set; }

        public StepBase CurrentStep 
        { 
            get => currentStep;
            set
            {
                // The old step is captured before UpdateValue overwrites the field, and the hooks
                // run only when UpdateValue returns true; a null on either side skips that side's
                // hook.
                StepBase old = currentStep;
                if (UpdateValue(value, ref currentStep, nameof(CurrentStep)) == true)
                {
                    old?.Unselect();
                    currentStep?.Selected();
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        public UIProcess(ILanguageService languageService, ILogService logService, INotificationService notificationService) :
            base(languageService, logService)
        {
            this.notificationService = notificationService;

            ProcessSteps = new ExtendedObservableCollection<StepBase>();

            InitiaizeCommands();
        }

        #endregion Public Constructors

        #region Private Methods

        private void InitiaizeCommands()
        {
            CloseCommand = new DelegateCommand(OnClose);
            CancelCommand = new DelegateCommand(OnCancel);
            PreviousStepCommand = new DelegateCommand(OnPreviousStep);
            NextStepCommand = new DelegateCommand(OnNextStep);
        }

        private void OnClose()
        {
            Close?.Invoke(true);
        }
        private void OnCancel()
        {
            Close?.Invoke(false);
        }

        private void OnPreviousStep()
        {
            StepBase previous = GetPreviousStep();
            CurrentStep = previous;
        }

        private void OnNextStep()
        {
            StepBase next = GetNextStep();
            CurrentStep = next;
            // A null next step means the current one was last or the list is empty, so finishing
            // the walk closes the process as completed.
            if (next == null)
            {
                CloseCommand.Execute();
            }
        }

        protected virtual StepBase GetNextStep()
        {
            // With no current step, or one that is not in the list, navigation restarts at the
            // first step, which is null for an empty list.
            StepBase fallback = ProcessSteps.FirstOrDefault();
            if (CurrentStep == null)
            {
                return fallback;
            }

            int index = ProcessSteps.IndexOf(CurrentStep);
            if (index < 0)
            {
                return fallback;
            }

            if (index == ProcessSteps.Count - 1)
            {
                return null;
            }

            return ProcessSteps[index + 1];
        }

        protected virtual StepBase GetPreviousStep()
        {
            StepBase fallback = ProcessSteps.FirstOrDefault();
            if (CurrentStep == null)
            {
                return fallback;
            }

            int index = ProcessSteps.IndexOf(CurrentStep);
            if (index < 0)
            {
                return fallback;
            }

            // On the first step the fallback is that same step, so going back leaves CurrentStep
            // on it.
            if (index == 0)
            {
                return fallback;
            }

            return ProcessSteps[index - 1];
        }

        protected override void Dispose(bool disposing)
        {
            CurrentStep?.Unselect();

            // Steps are disposed here, so anything added to ProcessSteps ends its life with this
            // process.
            foreach (StepBase step in ProcessSteps)
            {
                step.Dispose();
            }
            ProcessSteps.Clear();

            base.Dispose(disposing);
        }

        protected void DisplayError(Exception ex)
        {
            notificationService.DisplayError(ex, true);
        }

        public void Dispatch(Action action)
        {
            BeginInvoke(action);
        }
        #endregion Private Methods
    }
}
