/*
 * Drives a wizard step that runs a background generate command and follows its progress. While the
 * step is selected, it listens to PropertyChanged from both the process and the command, and each
 * event recomputes the navigation flags. While the command runs, both directions are locked. After
 * that, Previous stays open until the process reports completion. At that point Next opens and the
 * wizard is moved forward once, through the application dispatcher.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Process;
using System.ComponentModel;
using System.Windows;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepGenerate : StepBase
    {
        private readonly UIProcess uiProcess;
        private readonly ProcessBase process;
        private readonly BackgroundCommandBase generateCommand;
        /// <summary>
        /// Set when the automatic advance has been queued, so later property changes after
        /// completion do not queue it again. It is cleared on each selection.
        /// </summary>
        private bool isAdvanceQueued;

        public StepGenerate(ILanguageService languageService, ILogService logService, UIProcess uiProcess,
            ProcessBase process, BackgroundCommandBase generateCommand) :
            base(languageService, logService, "StepGenerateTemplate")
        {
            this.uiProcess = uiProcess;
            this.process = process;
            this.generateCommand = generateCommand;
            IsPreviousAvailable = true;

            Title = Translate("CALVOBEX_Step_StepGenerate_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepGenerate_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepGenerate_Instructions");
            Details = Translate("CALVOBEX_Step_StepGenerate_Details");
        }

        private void UpdateStatus()
        {
            if (generateCommand.IsRunning)
            {
                IsPreviousAvailable = false;
                IsNextAvailable = false;
            }
            else
            {
                IsPreviousAvailable = !process.IsComplete;
                IsNextAvailable = process.IsComplete;

                // Example: the process raises two PropertyChanged events after completing. Only
                // the first queues AdvanceToNextStep, because the second finds isAdvanceQueued
                // already true.
                if (process.IsComplete && !isAdvanceQueued)
                {
                    isAdvanceQueued = true;
                    Application.Current.Dispatcher.SafeBeginInvoke(AdvanceToNextStep);
                }
            }
        }

        private void AdvanceToNextStep()
        {
            uiProcess.NextStepCommand.Execute();
        }

        private void ProcessOrCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateStatus();
        }

        protected override void OnSelected()
        {
            // Reset here so that returning to this step after completion can advance again. The
            // flags are not recomputed here; that waits for the next property change.
            isAdvanceQueued = false;
            process.PropertyChanged += ProcessOrCommand_PropertyChanged;
            generateCommand.PropertyChanged += ProcessOrCommand_PropertyChanged;

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            process.PropertyChanged -= ProcessOrCommand_PropertyChanged;
            generateCommand.PropertyChanged -= ProcessOrCommand_PropertyChanged;

            base.OnUnselected();
        }
    }
}
