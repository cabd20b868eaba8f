/*
 * Provides a classifier training wizard step that runs while the classifier solution is computed.
 * One handler listens to PropertyChanged on both the training process and its
 * ClassifySolveCommand, and on IsComplete or IsRunning it queues UpdateStates. Selecting the step
 * turns directory monitoring on in the process, and leaving it turns monitoring off again. Dispose
 * detaches from both sources.
 */
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier.Steps
{
    /// <summary>
    /// Train the classifier, settings page step
    /// </summary>
    internal class StepClassifierSolve : StepBase
    {
        private readonly ClassifierTrainProcess classifierTrainProcess;

        public StepClassifierSolve(ILanguageService languageService, ILogService logService, ClassifierTrainProcess classifierTrainProcess) : base(languageService, logService, "StepClassifierSolveTemplate")
        {
            // IsNextAvailable is not set here, so it keeps the base value until the first queued
            // UpdateStates.
            IsPreviousAvailable = true;
            this.classifierTrainProcess = classifierTrainProcess;

            Title = Translate("PV_Step_StepClassifierSolve_Title");
            TableOfContentsTitle = Translate("PV_Step_StepClassifierSolve_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepClassifierSolve_Instructions");
            Details = Translate("PV_Step_StepClassifierSolve_Details");

            this.classifierTrainProcess.PropertyChanged += ClassifierTrainProcess_PropertyChanged;
            this.classifierTrainProcess.ClassifySolveCommand.PropertyChanged += ClassifierTrainProcess_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            classifierTrainProcess.PropertyChanged -= ClassifierTrainProcess_PropertyChanged;
            classifierTrainProcess.ClassifySolveCommand.PropertyChanged -= ClassifierTrainProcess_PropertyChanged;
            base.Dispose(disposing);
        }

        private void UpdateStates()
        {
            // While the solve command runs, both directions are off; once it stops, Next opens
            // only with a generated solution and Previous only without one. For example, not
            // running with SolutionGenerated true gives Next on and Previous off.
            IsNextAvailable = !classifierTrainProcess.ClassifySolveCommand.IsRunning && classifierTrainProcess.Settings.SolutionGenerated;
            IsPreviousAvailable = !classifierTrainProcess.ClassifySolveCommand.IsRunning && !classifierTrainProcess.Settings.SolutionGenerated;
        }

        protected override void OnSelected()
        {
            classifierTrainProcess.ChangeDirectoryMonitoringState(true);
            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            classifierTrainProcess.ChangeDirectoryMonitoringState(false);
            base.OnUnselected();
        }

        private void ClassifierTrainProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // One name check serves both sources, so an IsRunning change on either the command or
            // the process triggers the update.
            if (e.PropertyName == nameof(ClassifierTrainProcess.IsComplete) ||
                e.PropertyName == nameof(ClassifierTrainProcess.IsRunning))
            {
                BeginInvoke(() => UpdateStates());
            }
        }
    }
}
