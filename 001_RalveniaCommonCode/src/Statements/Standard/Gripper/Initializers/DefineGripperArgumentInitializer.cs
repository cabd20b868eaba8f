/*
 * Supplies default values for the input arguments of a gripper definition statement. OnInitialize
 * is handed one argument name at a time, matches it against a DefineGripper property name, and
 * writes that argument's default into the given StatementInstance.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.Axis.Statics;

namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Initializers
{
    public class DefineGripperArgumentInitializer : StatementArgumentInitializerBase
    {
        public DefineGripperArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }

        /// <summary>
        /// Each comparison uses nameof, so renaming a DefineGripper property keeps the match and
        /// the stored key in step. Only the first matching branch runs, and each branch writes only
        /// the argument it was asked about. Any other name, including null, matches nothing and
        /// leaves the instance unchanged.
        /// </summary>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == nameof(DefineGripper.GripperType))
            {
                instance.SetInputArgument(nameof(DefineGripper.GripperType), GripperType.Servo);
            }

            else if (argumentName == nameof(DefineGripper.JointNumber))
            {
                instance.SetInputArgument(nameof(DefineGripper.JointNumber), -1);
            }

            else if (argumentName == nameof(DefineGripper.OpenPosition))
            {
                // Positions, force, threshold and adjustment use double literals, while counts,
                // signal, timeout and dwell times use int literals. SetInputArgument receives
                // whichever type the literal has, so writing 130 instead of 130.0 would store an
                // int.
                instance.SetInputArgument(nameof(DefineGripper.OpenPosition), 130.0);
            }

            else if (argumentName == nameof(DefineGripper.ClosePosition))
            {
                instance.SetInputArgument(nameof(DefineGripper.ClosePosition), 70.0);
            }

            else if (argumentName == nameof(DefineGripper.OpenOutputSignal))
            {
                instance.SetInputArgument(nameof(DefineGripper.OpenOutputSignal), 13);
            }

            else if (argumentName == nameof(DefineGripper.Timeout))
            {
                instance.SetInputArgument(nameof(DefineGripper.Timeout), 1000);
            }

            else if (argumentName == nameof(DefineGripper.ErrorCode))
            {
                // ErrorCode and ForceErrorCode start with the same value, so they can only be told
                // apart once one of them is changed.
                instance.SetInputArgument(nameof(DefineGripper.ErrorCode), -786);
            }

            else if (argumentName == nameof(DefineGripper.ForceErrorCode))
            {
                instance.SetInputArgument(nameof(DefineGripper.ForceErrorCode), -786);
            }

            else if (argumentName == nameof(DefineGripper.MinimumSoftStopAdjustment))
            {
                instance.SetInputArgument(nameof(DefineGripper.MinimumSoftStopAdjustment), 4.0);
            }

            else if (argumentName == nameof(DefineGripper.CloseForce))
            {
                instance.SetInputArgument(nameof(DefineGripper.CloseForce), 10.0);
            }

            else if (argumentName == nameof(DefineGripper.TorqueThreshold))
            {
                instance.SetInputArgument(nameof(DefineGripper.TorqueThreshold), 0.5);
            }

            else if (argumentName == nameof(DefineGripper.OpenDwell))
            {
                // OpenDwell and CloseDwell both default to the int 100.
                instance.SetInputArgument(nameof(DefineGripper.OpenDwell), 100);
            }

            else if (argumentName == nameof(DefineGripper.CloseDwell))
            {
                instance.SetInputArgument(nameof(DefineGripper.CloseDwell), 100);
            }
        }
    }
}
