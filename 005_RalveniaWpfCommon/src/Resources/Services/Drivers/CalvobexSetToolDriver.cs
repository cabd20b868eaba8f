/*
 * Wraps a controller-backed and a virtual set-tool driver. Tool set and reset calls go to the
 * controller driver while it is active and to the virtual one otherwise, whereas Enable and
 * Disable always reach both. Because this class keeps both in the same enabled state, switching
 * between them mid-session does not land on a driver in a different state.
 */
using System;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.SetTool;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Drivers
{
    /// <summary>
    /// Concrete implementation of the Set Tool Driver.
    /// </summary>
    public class CalvobexSetToolDriver : SetToolDriverBase
    {
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ISetToolDriver onlineDriver;
        private readonly ISetToolDriver offlineDriver;

        #region Private Properties
        /// <summary>
        /// Evaluated again on every access, so each ResetTool or SetTool call uses whichever driver
        /// is active at that moment.
        /// </summary>
        ISetToolDriver ActiveDriver
        {
            get
            {
                if (!onlineDriver.IsActive)
                    return offlineDriver;
                return onlineDriver;
            }
        }
        #endregion
        #region SetToolDriverBase Members
        /// <summary>
        /// Always true, since ActiveDriver always yields one of the two inner drivers.
        /// </summary>
        public override bool IsActive
        {
            get { return true; }
        }

        public CalvobexSetToolDriver(
            ILanguageService languageService,
            IRobotDescriptorContext robotDescriptorContext,
            ControllerHelper controller,
            ProjectManager projectManager,
            ExecutionManager executionManager,
            Func<IDirectoryResolver> directoryResolverHelper)
            : base(languageService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.onlineDriver = new SetToolControllerDriver(languageService, robotDescriptorContext, controller, projectManager, executionManager, directoryResolverHelper);
            this.offlineDriver = new SetToolVirtualDriver(languageService, robotDescriptorContext);
        }

        #endregion

        /// <summary>
        /// Both drivers are enabled, online first; if the online call throws, the offline driver is
        /// left unchanged.
        /// </summary>
        public override void Enable()
        {
            onlineDriver.Enable();
            offlineDriver.Enable();
        }

        /// <summary>
        /// Mirrors Enable in the same order, so the two drivers stay in step.
        /// </summary>
        public override void Disable()
        {
            onlineDriver.Disable();
            offlineDriver.Disable();
        }

        /// <summary>
        /// Returns the active driver's int result for robotNumber unchanged; SetTool below does the
        /// same.
        /// </summary>
        public override int ResetTool(int robotNumber)
        {
            return ActiveDriver.ResetTool(robotNumber);
        }

        public override int SetTool(int robotNumber, GplTransform toolTransformation)
        {
            return ActiveDriver.SetTool(robotNumber, toolTransformation);
        }
    }
}
