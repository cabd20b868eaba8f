/*
 * Reads a robot pose and passes it to the handler given at construction. When the controller is
 * active, the selected robot's cartesian and joint positions come from the controller's data
 * logging info. Otherwise the cartesian position comes from the robot descriptor context, together
 * with its RobotPosition. If a needed position cannot be read, the handler is not called.
 */
using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Selection;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class RecordHereCommand : BackgroundCommandBase
    {
        /// <summary>
        /// conditionCheck and handler come from the owner, so the owner decides when the command is
        /// on and what happens to the pose.
        /// </summary>
        public RecordHereCommand(ILogService logService, ControllerHelper controllerHelper, ISelectedRobotService selectedRobotService, IRobotDescriptorContext robotDescriptorContext, Func<bool> conditionCheck,
                                        Action<GplTransform, GplJointPosition> handler) : base(logService)
        {
            this.conditionCheck = conditionCheck;
            this.handler = handler;
            this.controllerHelper = controllerHelper;
            this.selectedRobotService = selectedRobotService;
            this.robotDescriptorContext = robotDescriptorContext;
        }

        private readonly ControllerHelper controllerHelper;
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly ISelectedRobotService selectedRobotService;
        private readonly Func<Boolean> conditionCheck;
        private readonly Action<GplTransform, GplJointPosition> handler;

        protected override bool OnCanExecute()
        {
            // The command is on when the owner's condition holds and at least one source of
            // positions exists: an active controller or a valid descriptor context.
            return
                this.conditionCheck() &&
                (this.controllerHelper.IsActive || this.robotDescriptorContext.IsValid);
        }

        protected override void OnExecute()
        {
            // The controller is used whenever it is active, even if the descriptor context is also
            // valid.
            if (this.controllerHelper.IsActive)
            {
                // retrieve the selected robot
                var robotIndex = this.selectedRobotService.SelectedRobot;

                // retrieve the cartesian position
                if (!this.controllerHelper.DataLoggingInfo.GetCartesianPosition(robotIndex, out GplTransform cartesian))
                {
                    return;
                }

                // retrieve current joint position
                if (!this.controllerHelper.DataLoggingInfo.GetJointPosition(robotIndex, out GplJointPosition joints))
                {
                    return;
                }

                // invoke the handler
                this.handler(cartesian, joints);
            }
            else
            {
                // retrieve the cartesian position
                if (!this.robotDescriptorContext.GetCurrentCartesianPosition(out var cartesian))
                {
                    return;
                }

                // invoke the handler
                this.handler(cartesian, this.robotDescriptorContext.RobotPosition);
            }
        }
    }
}
