/*
 * Lets the user choose between training a new object finder model and using an existing one, and
 * checks the model name against templates already known to the vision engine. The choice itself
 * lives outside the step and is read and written through the supplied delegates. Changes to the
 * choice or to ModelName re-run UpdateStates, which refreshes the name-conflict flag and decides
 * whether Next is enabled. The ModelName listener is attached only while the step is selected.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    internal class StepObjectFinderTemplateSource : StepBase
    {
        /// <summary>
        /// The source flag is not stored here. Every read of TrainNewModel calls readModelSource.
        /// </summary>
        private readonly Func<bool> readModelSource;
        private readonly Action<bool> writeModelSource;

        public bool TrainNewModel
        {
            get => readModelSource();

            set
            {
                // Setting the current value does nothing, so no change notifications are raised.
                if (TrainNewModel == value) return;

                writeModelSource(value);

                // UseExistingModel and ModelNameAlreadyExists are computed from TrainNewModel, so
                // bindings to them must be notified as well.
                OnPropertyChanged(nameof(TrainNewModel));
                OnPropertyChanged(nameof(UseExistingModel));
                OnPropertyChanged(nameof(ModelNameAlreadyExists));

                UpdateStates();
            }
        }

        public bool UseExistingModel
        {
            get => !TrainNewModel;
        }

        public bool ModelNameAlreadyExists
        {
            get
            {
                // The conflict warning only applies when a new model is being trained.
                if (UseExistingModel) return false;

                var newModelName = Properties.ModelName;
                return ExistingModels.Contains(newModelName);
            }
        }

        public ExtendedObservableCollection<string> ExistingModels { get; private set; }

        public ObjectFinderVisionProperties Properties { get; private set; }

        public StepObjectFinderTemplateSource(ILanguageService languageService, ILogService logService, IVisionEngineClientService visionEngineClientService, ObjectFinderVisionProperties properties, Func<bool> readModelSource, Action<bool> writeModelSource)
            : base(languageService, logService, "StepObjectFinderTemplateSourceTemplate")
        {
            Properties = properties;
            this.readModelSource = readModelSource;
            this.writeModelSource = writeModelSource;

            IsPreviousAvailable = true;
            IsNextAvailable = true;

            ExistingModels = new ExtendedObservableCollection<string>();
            // The template names are captured once, at construction. Templates added later are not
            // reflected in this list.
            ExistingModels.AddRange(visionEngineClientService.ObjectFinderTemplates.Select(m => m.Name));

            Title = Translate("CALVOBEX_Step_ObjectFinderTemplateSource_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_ObjectFinderTemplateSource_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_ObjectFinderTemplateSource_Instructions");
            Details = Translate("CALVOBEX_Step_ObjectFinderTemplateSource_Details");
        }

        private void UpdateStates()
        {
            OnPropertyChanged(nameof(ModelNameAlreadyExists));

            var nextAvailable = false;

            // With ModelName "A" and existing models ["A"], training a new model leaves Next
            // disabled and using an existing one enables it. An empty or null name disables Next
            // in both modes.
            if (TrainNewModel)
            {
                nextAvailable = !string.IsNullOrEmpty(Properties.ModelName) && !ExistingModels.Contains(Properties.ModelName);
            }
            else
            {
                nextAvailable = !string.IsNullOrEmpty(Properties.ModelName) && ExistingModels.Contains(Properties.ModelName);
            }

            IsNextAvailable = nextAvailable;
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ModelName changes affect these rules. Other property changes are ignored.
            if (e.PropertyName == nameof(ObjectFinderVisionProperties.ModelName))
            {
                BeginInvoke(new Action(() => UpdateStates()));
            }
        }

        protected override void OnSelected()
        {
            // The handler is attached only while the step is selected and detached in
            // OnUnselected.
            Properties.PropertyChanged += Properties_PropertyChanged;

            UpdateStates();

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            Properties.PropertyChanged -= Properties_PropertyChanged;

            base.OnUnselected();
        }
    }
}
