/*
 * Emits one GPL Motion_ConfigureMoveTrigger call from a move-trigger statement. Generate reads
 * mode, channel and a current-motion flag, and GetModeArgument folds them into a single integer.
 * GetTriggerPoint picks the trigger point from whichever argument matches the mode. The signal
 * becomes 0 when the mode is Disable.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class MoveTriggerGenerator : StatementGeneratorBase
    {
        public MoveTriggerGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var mode = instance.GetInputArgument<MoveTriggerMode>("Mode");
            var channel = instance.GetInputArgument<MoveTriggerChannel>("Channel");
            var currentMotion = instance.GetInputArgument<bool>("CurrentMotion");

            var modeArg = GetModeArgument(mode, channel, currentMotion);
            var point = GetTriggerPoint(mode, instance);
            // In Disable mode the Signal argument is never read.
            var signal = (mode == MoveTriggerMode.Disable) ? "0" : GetArgumentValueType(instance, "Signal");

            // The point is a double and goes through StringUtils.ToString. The mode argument is an
            // int and is inserted by interpolation.
            segment.Lines.Add($"Motion_ConfigureMoveTrigger({modeArg}, {StringUtils.ToString(point)}, {signal})");
        }

        private double GetTriggerPoint(MoveTriggerMode mode, StatementInstance instance)
        {
            // Stays 0.0 for Disable and for any mode not listed in the switch. Percent, Time and
            // Distance are each read only for the two modes that use them.
            var point = 0.0;

            switch (mode)
            {
                case MoveTriggerMode.Disable:
                    point = 0;
                    break;
                case MoveTriggerMode.PercentFromMotionStart:
                case MoveTriggerMode.PercentFromMotionEnd:
                    point = instance.GetInputArgument<double>("Percent");
                    break;
                case MoveTriggerMode.TimeFromMotionStart:
                case MoveTriggerMode.TimeFromMotionEnd:
                    point = instance.GetInputArgument<double>("Time");
                    break;
                case MoveTriggerMode.MMFromMotionStart:
                case MoveTriggerMode.MMFromMotionEnd:
                    point = instance.GetInputArgument<double>("Distance");
                    break;
            }

            return point;
        }

        private int GetModeArgument(MoveTriggerMode mode, MoveTriggerChannel channel, bool currentMotion)
        {
            // Codes the mode as its enum integer, minus one when that integer is positive. It then
            // adds 1000 for the Secondary channel and 100 when currentMotion is true. Example:
            // mode value 3 on Secondary with currentMotion true gives 2, then 1002, then 1102.
            // Mode value 0 on any other channel with currentMotion false stays 0.
            var modeArg = (int)mode;

            if (modeArg > 0)
            {
                modeArg--;
            }

            if (channel == MoveTriggerChannel.Secondary)
            {
                modeArg += 1000;
            }

            if (currentMotion)
            {
                modeArg += 100;
            }

            return modeArg;
        }
    }
}
