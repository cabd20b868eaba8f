namespace Ralvenia.Common.Communication.Processes;

using System;
using Controllers;
using Core.Logging;
using Core.Util;

/// <summary>
///     A command to read the position of a robot in the controller, in a background thread.
/// </summary>
/// <seealso cref="Core.Util.BackgroundCommandBase" />
public class ReadRobotPositionCommand : BackgroundCommandBase {
    private readonly ControllerHelper controllerHelper;
    private readonly int robotNumber;
    private readonly int index;
    private readonly Action<int, GplTransform, GplTransform> handler;

    /// <summary>
    ///     Constructor.
    /// </summary>
    /// <param name="logService">The <see cref="ILogService">log service</see> to use.</param>
    /// <param name="controllerHelper">The controller interface.</param>
    /// <param name="robotNumber">The number of the robot.</param>
    /// <param name="index">The current calibration marker.</param>
    /// <param name="handler">The handler to call with the position.</param>
    public ReadRobotPositionCommand(
            ILogService logService,
            ControllerHelper controllerHelper,
            int robotNumber,
            int index,
            Action<int, GplTransform, GplTransform> handler) : base(logService) {
        this.controllerHelper = controllerHelper;
        this.robotNumber = robotNumber;
        this.index = index;
        this.handler = handler;
    }

    /// <summary>
    /// Execution is allowed only while the controller connection reports active.
    /// </summary>
    protected override bool OnCanExecute() {
        return controllerHelper.IsActive;
    }

    /// <summary>
    /// Runs on the background thread. If either read fails, the handler is never called, so the
    /// caller gets no result and no error for that attempt.
    /// </summary>
    protected override void OnExecute() {
        if (!controllerHelper.DatalogInfo.GetCartesianPosition(robotNumber, out var position)) {
            return;
        }
        // The tool transform is read only after the Cartesian position succeeds; both must succeed
        // before the handler runs.
        if (!controllerHelper.DatalogInfo.GetToolTransformation(robotNumber, out var position2)) {
            return;
        }
        // The argument order differs from the read order: the tool transform is passed second and
        // the Cartesian position third.
        handler(index, position2, position);
    }
}
