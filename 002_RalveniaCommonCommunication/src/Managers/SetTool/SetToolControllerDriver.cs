using System;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.SetTool
{
    /// <summary>
    /// Sets the tool of a robot on the connected controller by writing its current-tool parameter,
    /// the same one the controller drivers read the tool transformation from. Active while the
    /// controller is connected.
    /// </summary>
    public class SetToolControllerDriver : SetToolDriverBase
    {
        #region Fields

        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ControllerHelper controller;

        #endregion

        #region Public Properties

        public override bool IsActive => this.controller.IsActive;

        #endregion

        #region Constructors

        /// <summary>
        /// The tool is written as a controller parameter, so the project and execution managers and
        /// the folder resolver are not needed to run anything on the controller.
        /// </summary>
        public SetToolControllerDriver(ILanguageService languageService, IRobotDescriptorContext robotDescriptorContext, ControllerHelper controller, ProjectManager projectManager,
            ExecutionManager executionManager, Func<IDirectoryResolver> directoryResolverHelper)
            : base(languageService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.controller = controller;
        }

        #endregion

        #region Public Methods

        /// <summary>Restores the descriptor's default tool offset; returns the controller's status code.</summary>
        public override int ResetTool(int robotNumber)
        {
            return this.SetTool(robotNumber, this.robotDescriptorContext.GetDefaultToolOffset());
        }

        /// <summary>Returns the controller's status code, 0 on success.</summary>
        public override int SetTool(int robotNumber, GplTransform toolTransformation)
        {
            string value = string.Join(",", toolTransformation.ToArray().Select(v => StringUtils.ToString(v)));
            return this.controller.Handle.SetDataID(ParameterDatabase.HomingAndJogging_CurrentTool, robotNumber, 0, 0, value, out _);
        }

        #endregion
    }
}
