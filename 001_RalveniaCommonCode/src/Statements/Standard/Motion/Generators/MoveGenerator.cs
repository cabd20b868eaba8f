using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_Move statement.
    /// </summary>
    public class MoveGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="MoveGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public MoveGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_Move statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // Mode decides whether one or two Motion_DoMove calls are emitted.
            StatementInstance instance = segment.StatementInstance;

            // Arguments that are used in all modes
            MoveMode mode = instance.GetInputArgument<MoveMode>("Mode");
            MoveApproachMode approachMode = instance.GetInputArgument<MoveApproachMode>("ApproachMode");
            GplLocationLink locationLink = instance.GetInputArgument<GplLocationLink>("Location");
            GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>("Profile");

            // Optional "extras" arguments
            string height = GetArgumentValueType(instance, "Height");
            string waitMotionDone = GetArgumentValueType(instance, "WaitMotionDone");

            // Get simple values
            string approachModeString = StringUtils.ToString((int) approachMode);

            // Any mode other than the three listed emits no line.
            switch(mode)
            {
                case MoveMode.Approach:
                    segment.Lines.Add("Motion_DoMove(" + height + ", " + approachModeString + ", " + locationLink.Name + ", " + profileLink.Name + ", " + waitMotionDone + ")");
                    break;

                case MoveMode.Move:
                    // A height of 0 and approach mode 0 emit a direct move to the location with no
                    // approach.
                    segment.Lines.Add("Motion_DoMove(0, 0, " + locationLink.Name + ", " + profileLink.Name + ", " + waitMotionDone + ")");
                    break;

                // Two calls are emitted, first the approach and then the direct move, with the
                // same location, profile and wait value.
                case MoveMode.ApproachAndMove:
                    segment.Lines.Add("Motion_DoMove(" + height + ", " + approachModeString + ", " + locationLink.Name + ", " + profileLink.Name + ", " + waitMotionDone + ")");
                    segment.Lines.Add("Motion_DoMove(0, 0, " + locationLink.Name + ", " + profileLink.Name + ", " + waitMotionDone + ")");
                    break;
            }
        }
    }
}
