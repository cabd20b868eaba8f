/*
 * Manager base that also holds a ControllerHelper and reports connection state straight from that
 * helper's IsActive, without caching it.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Managers
{
    public class ManagerControllerBase : ManagerBase
    {
        #region Properties

        public ControllerHelper Controller { get; private set; }
        /// <summary>
        /// Nothing in this class raises a change notification for IsConnected.
        /// </summary>
        public bool IsConnected { get { return this.Controller.IsActive; } }

        #endregion

        #region Constructor

        protected ManagerControllerBase(ILanguageService languageService, ILogService logService, ControllerHelper controller, string managerName, bool enableQueue = false)
            : base(languageService, logService, managerName, enableQueue)
        {
            this.Controller = controller;
        }

        #endregion
    }
}
