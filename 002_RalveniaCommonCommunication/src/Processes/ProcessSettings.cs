/*
 * Base for a process's settings: derives from PropertyNotifierBase so Process<T> can subscribe to
 * its PropertyChanged event, and offers empty Load and Save hooks taking an ISettingsService for
 * subclasses to override.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes {
    public abstract class ProcessSettings : PropertyNotifierBase {
        #region Constructors

        public ProcessSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService) {
        }

        #endregion Constructors

        #region Methods

        public virtual void Load(ISettingsService settingsService) {
        }

        public virtual void Save(ISettingsService settingsService) {
        }

        #endregion Methods
    }
}
