using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.SetTool
{
    /// <summary>
    /// Changes or resets the tool of one robot through the set-tool driver, in the background.
    /// A non-zero driver result is reported through <see cref="ErrorMessage"/>.
    /// </summary>
    public class SetToolManager : ManagerControllerBase
    {
        #region Members

        private readonly ISetToolDriver driver;
        private int robotNumber;
        private string errorMessage;

        #endregion

        #region Properties

        /// <summary>The robot whose tool is changed (1 based).</summary>
        public int RobotNumber
        {
            get { return this.robotNumber; }
            set { this.UpdateValue(value, ref this.robotNumber, "RobotNumber"); }
        }

        /// <summary>The message of the last failed change; empty after a success.</summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            private set { this.UpdateValue(value, ref this.errorMessage, "ErrorMessage"); }
        }

        #endregion

        #region Constructor

        public SetToolManager(ILanguageService languageService, ILogService logService, ControllerHelper controller, ISetToolDriver driver)
            : base(languageService, logService, controller, nameof(SetToolManager))
        {
            this.driver = driver;
            this.robotNumber = 1;
            this.errorMessage = string.Empty;
        }

        #endregion

        #region Public Methods

        /// <summary>Sets the tool transformation of <see cref="RobotNumber"/>.</summary>
        public void SetTool(GplTransform toolTransformation)
        {
            int robot = this.RobotNumber;
            this.BeginInvoke(() => this.Report(this.driver.SetTool(robot, toolTransformation)));
        }

        /// <summary>Restores the default tool of <see cref="RobotNumber"/>.</summary>
        public void ResetTool()
        {
            int robot = this.RobotNumber;
            this.BeginInvoke(() => this.Report(this.driver.ResetTool(robot)));
        }

        #endregion

        #region LifeCycle

        protected override void OnEnable()
        {
            this.driver.Enable();
        }

        protected override void OnDisable()
        {
            this.driver.Disable();
        }

        #endregion

        private void Report(int result)
        {
            this.ErrorMessage = result == 0
                ? string.Empty
                : string.Format(this.Translate("SetToolManager_Error"), result);
        }
    }
}
