/*
 * Builds one of several pick-and-place application samples in two phases: a preparation step
 * inside OnExecute, then a generation step handed to the WPF application dispatcher. The sample
 * kind is fixed at construction and decides which builder methods each phase calls.
 * BeforeSampleExecution is raised as preparation starts, and AfterSampleExecution once the
 * dispatcher-side generation has finished.
 */
using System;
using Ralvenia.Wpf.Common.Resources.Applications;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System.Windows;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class GenerateApplicationSampleCommand : BackgroundCommandBase
    {
        public event EventHandler<ApplicationSampleType> BeforeSampleExecution;
        public event EventHandler<ApplicationSampleType> AfterSampleExecution;

        private readonly ApplicationSampleType sampleType;
        private readonly IApplicationSampleBuilder applicationSampleBuilder;

        public GenerateApplicationSampleCommand(ILogService logService, ApplicationSampleType sampleType, IApplicationSampleBuilder applicationSampleBuilder)
            : base(logService)
        {
            this.sampleType = sampleType;
            this.applicationSampleBuilder = applicationSampleBuilder;
        }

        protected override bool OnCanExecute()
        {
            // Sample types with no case here, such as SimplePickAndPlace, are always executable;
            // only the two types that have a builder check can be disabled.
            bool canExecute = true;

            switch (sampleType)
            {
                case ApplicationSampleType.DualStereoPickAndPlace:
                    canExecute = applicationSampleBuilder.CanGenerateDualStereoPickAndPlace();
                    break;

                case ApplicationSampleType.ObjectFinderPickAndPlace:
                    canExecute = applicationSampleBuilder.CanGenerateObjectFinderPickAndPlace();
                    break;
            }

            return canExecute;
        }

        protected override void OnExecute()
        {
            OnBeforeSampleExecution(sampleType);

            // SimplePickAndPlace has no preparation step, so for it this switch does nothing and
            // only the generation phase runs.
            switch (sampleType)
            {
                case ApplicationSampleType.DualStereoPickAndPlace:
                    applicationSampleBuilder.PrepareDualStereoPickAndPlace();
                    break;

                case ApplicationSampleType.ObjectFinderPickAndPlace:
                    applicationSampleBuilder.PrepareObjectFinderPickAndPlace();
                    break;
            }

            // Generation is handed to the application's dispatcher rather than run inline, so the
            // After event, raised at the end of ShowApplicationSampe, is what marks the whole
            // sequence as complete.
            Application.Current.Dispatcher.SafeBeginInvoke(ShowApplicationSampe);
        }

        private void ShowApplicationSampe()
        {
            switch (sampleType)
            {
                case ApplicationSampleType.SimplePickAndPlace:
                    applicationSampleBuilder.GenerateStaticPickAndPlace();
                    break;

                case ApplicationSampleType.DualStereoPickAndPlace:
                    applicationSampleBuilder.GenerateDualStereoPickAndPlace();
                    break;

                case ApplicationSampleType.ObjectFinderPickAndPlace:
                    applicationSampleBuilder.GenerateObjectFinderPickAndPlace();
                    break;
            }

            OnAfterSampleExecution(sampleType);
        }

        /// <summary>
        /// Raised from OnExecute before any builder call; the After counterpart fires from the
        /// dispatcher callback instead.
        /// </summary>
        private void OnBeforeSampleExecution(ApplicationSampleType sampleType)
        {
            BeforeSampleExecution?.Invoke(this, sampleType);
        }

        private void OnAfterSampleExecution(ApplicationSampleType sampleType)
        {
            AfterSampleExecution?.Invoke(this, sampleType);
        }
    }
}
