/*
 * Settings that group project, gripper and initial-position properties. Changes in each group are
 * re-raised on this object under the child's property name. IsConfigured is recomputed on every
 * read from the three groups.
 */
using Ralvenia.Common.Communication.Processes;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using System.ComponentModel;

namespace Ralvenia.Common.Code.Processes
{
    public abstract class ApplicationSampleSettingsBase : ProcessSettings
    {
        public ProjectProperties ProjectProperties { get; private set; }

        public GripperProperties GripperProperties { get; private set; }

        public InitialPositionProperties InitialPositionProperties { get; private set; }

        public bool IsConfigured => CheckConfiguration();

        public ApplicationSampleSettingsBase(ILanguageService languageService, ILogService logService, IGplNameService gplNameService) 
            : base(languageService, logService)
        {
            ProjectProperties = new ProjectProperties(gplNameService);
            GripperProperties = new GripperProperties(gplNameService);
            InitialPositionProperties = new InitialPositionProperties(gplNameService);
            // Events are forwarded with the child's own property name. Listeners on the settings
            // therefore see, for example, a gripper property change as if it were a property of
            // this object.
            ProjectProperties.PropertyChanged += OnChildPropertyChanged;
            GripperProperties.PropertyChanged += OnChildPropertyChanged;
            InitialPositionProperties.PropertyChanged += OnChildPropertyChanged;
        }

        protected virtual bool CheckConfiguration()
        {
            // All three groups must report configured. Derived settings can override this method
            // to add further conditions.
            return InitialPositionProperties.IsConfigured && ProjectProperties.IsConfigured && GripperProperties.IsConfigured;
        }

        protected void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
    }
}
