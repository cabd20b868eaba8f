/*
 * Binds a process to typed settings: Initialize sets up commands, subscribes to the settings'
 * change events, then calls OnInitialize, and each change reaches SettingChanged through
 * BeginInvoke.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes {
    public abstract class Process<T> : ProcessBase where T : ProcessSettings {
        #region Properties

        public T Settings { get; protected set; }

        #endregion Properties

        #region Constructors

        public Process(ILanguageService languageService, ILogService logService)
            : base(languageService, logService) {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Settings must be assigned before this runs, since subscribing dereferences it;
        /// OnInitialize runs only after monitoring has started.
        /// </summary>
        public override void Initialize() {
            InitializeCommands();

            ChangeSettingsMonitoring(true);

            OnInitialize();
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Runs on the dispatcher if one is set, otherwise immediately on the raising thread.
            BeginInvoke(() => SettingChanged(e.PropertyName));
        }

        protected virtual void OnInitialize() {
        }

        /// <summary>
        /// Calling with true twice subscribes twice, so SettingChanged would run twice per change;
        /// each false call removes one subscription.
        /// </summary>
        protected void ChangeSettingsMonitoring(bool enable) {
            if (enable) {
                Settings.PropertyChanged += Settings_PropertyChanged;
            } else {
                Settings.PropertyChanged -= Settings_PropertyChanged;
            }
        }

        protected virtual void InitializeCommands() {
        }

        protected virtual void SettingChanged(string propertyName) {
        }

        protected virtual void UpdateCommandStates() {
        }

        #endregion Methods
    }
}
