/*
 * Wizard step that allows Next only when the shared GripperProperties object is configured. Its
 * subscription lasts only from OnSelected to OnUnselected, so the step reacts to IsConfigured
 * changes only while it is shown.
 */
using System.ComponentModel;
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepGripperProperties : StepBase
    {
        public GripperProperties GripperProperties { get; private set; }

        public StepGripperProperties(ILanguageService languageService, ILogService logService,
            GripperProperties gripperProperties) :
            base(languageService, logService, "StepGripperPropertiesTemplate")
        {
            GripperProperties = gripperProperties;
            IsPreviousAvailable = true;
            IsNextAvailable = false;

            Title = Translate("CALVOBEX_Step_GripperProperties_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_GripperProperties_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_GripperProperties_Instructions");
            Details = Translate("CALVOBEX_Step_GripperProperties_Details");
        }

        private void UpdateStatus()
        {
            IsNextAvailable = GripperProperties.IsConfigured;
        }

        protected override void OnSelected()
        {
            GripperProperties.PropertyChanged += GripperProperties_PropertyChanged;
            // Evaluated right away because the properties may already be configured before the
            // step is shown, and then no IsConfigured event would arrive to enable Next.
            UpdateStatus();

            base.OnSelected();
        }

        private void GripperProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes are ignored, since only the IsConfigured flag affects
            // navigation.
            if (e.PropertyName == "IsConfigured")
            {
                UpdateStatus();
            }
        }

        protected override void OnUnselected()
        {
            // Detaching here stops a hidden step from changing IsNextAvailable when the shared
            // properties change elsewhere.
            GripperProperties.PropertyChanged -= GripperProperties_PropertyChanged;

            base.OnUnselected();
        }
    }
}
