/*
 * Observable holder for one robot's auto-start parameters, each property set through UpdateValue.
 * ReadAutoStartSettingsCommand fills it from the controller, and WriteAutoStartSettingsCommand
 * copies it back.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Robot.AutoStart
{
    public class ConfigureAutoStartSettings : ProcessSettings
    {
        #region Fields

        private bool autoHomeAtStartup;
        private bool autoPowerOnAtStartup;
        /// <summary>
        /// When AutoStart is true, the write command sends AutoExecutionMode.Gpl instead of this
        /// value and leaves this property unchanged.
        /// </summary>
        private AutoExecutionMode executionMode;
        /// <summary>
        /// Only the read command fills this value; the write command sends ExecutionMode and never
        /// this one.
        /// </summary>
        private AutoExecutionMode currentExecutionMode;
        /// <summary>
        /// When AutoStart is true, the write command ignores this value and sends true.
        /// </summary>
        private bool autoStartAutoExecutionMode;
        /// <summary>
        /// Also decides which branch the write command takes for ExecutionMode and
        /// AutoStartAutoExecutionMode.
        /// </summary>
        private bool autoStart;
        /// <summary>
        /// Copied both ways as it is; nothing here checks it against AvailableProjects.
        /// </summary>
        private string autoStartProject;

        #endregion

        #region Properties

        public bool AutoHomeAtStartup
        {
            get
            {
                return this.autoHomeAtStartup;
            }
            set
            {
                this.UpdateValue(value, ref this.autoHomeAtStartup, "AutoHomeAtStartup");
            }
        }

        public bool AutoPowerOnAtStartup
        {
            get
            {
                return this.autoPowerOnAtStartup;
            }
            set
            {
                this.UpdateValue(value, ref this.autoPowerOnAtStartup, "AutoPowerOnAtStartup");
            }
        }

        public AutoExecutionMode ExecutionMode
        {
            get
            {
                return this.executionMode;
            }
            set
            {
                this.UpdateValue(value, ref this.executionMode, "ExecutionMode");
            }
        }

        public AutoExecutionMode CurrentExecutionMode
        {
            get
            {
                return this.currentExecutionMode;
            }
            set
            {
                this.UpdateValue(value, ref this.currentExecutionMode, "CurrentExecutionMode");
            }
        }

        public bool AutoStart
        {
            get
            {
                return this.autoStart;
            }
            set
            {
                this.UpdateValue(value, ref this.autoStart, "AutoStart");
            }
        }

        public bool AutoStartAutoExecutionMode
        {
            get
            {
                return this.autoStartAutoExecutionMode;
            }
            set
            {
                this.UpdateValue(value, ref this.autoStartAutoExecutionMode, "AutoStartAutoExecutionMode");
            }
        }

        public string AutoStartProject
        {
            get
            {
                return this.autoStartProject;
            }
            set
            {
                this.UpdateValue(value, ref this.autoStartProject, "AutoStartProject");
            }
        }

        /// <summary>
        /// Created empty in the constructor, and nothing in this class replaces it afterwards.
        /// </summary>
        public ExtendedObservableCollection<string> AvailableProjects { get; private set; }

        #endregion

        #region Constructor

        public ConfigureAutoStartSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            this.AvailableProjects = new ExtendedObservableCollection<string>();
        }

        #endregion
    }
}
