/*
 * Provides a classifier training wizard step whose navigation is locked while a sample is being
 * added. The constructor subscribes to the training process's PropertyChanged. When IsAddingSample
 * changes, the handler queues UpdateStates through BeginInvoke, which turns both Previous and Next
 * off while adding and back on afterwards. Dispose removes the handler, so the process no longer
 * holds a reference to the step.
 */
using Ralvenia.Common.Communication.Processes.Vision.Classification;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier.Steps
{
    /// <summary>
    /// Step for adding samples to the classifier
    /// </summary>
    internal class StepAddClassifierSample : StepBase
    {
        private readonly ClassifierTrainProcess classifierTrainProcess;

        public StepAddClassifierSample(ILanguageService languageService, ILogService logService, ClassifierTrainProcess classifierTrainProcess) : base(languageService, logService, "StepAddClassifierSampleTemplate")
        {
            this.classifierTrainProcess = classifierTrainProcess;
            IsPreviousAvailable = true;
            IsNextAvailable = true;
            Title = Translate("PV_Step_StepAddClassifierSample_Title");
            TableOfContentsTitle = Translate("PV_Step_StepAddClassifierSample_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepAddClassifierSample_Instructions");
            Details = Translate("PV_Step_StepAddClassifierSample_Details");
            this.classifierTrainProcess.PropertyChanged += ClassifierTrainingProcess_PropertyChanged;
        }

        private void ClassifierTrainingProcess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ClassifierTrainProcess.IsAddingSample))
            {
                // The update is queued rather than run inside the handler, and UpdateStates reads
                // IsAddingSample when the queued call runs, not when the event fired.
                BeginInvoke(() => UpdateStates());
            }
        }

        private void UpdateStates()
        {
            IsNextAvailable = !classifierTrainProcess.IsAddingSample;
            IsPreviousAvailable = !classifierTrainProcess.IsAddingSample;
        }

        protected override void Dispose(bool disposing)
        {
            classifierTrainProcess.PropertyChanged -= ClassifierTrainingProcess_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
