using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_RetractZ statement.
    /// </summary>
    public class RetractZGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="RetractZGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public RetractZGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_RetractZ statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // Mode is emitted as its integer enum value, so renumbering RetractZMode changes the
            // generated call.
            StatementInstance instance = segment.StatementInstance;

            RetractZMode mode = instance.GetInputArgument<RetractZMode>("Mode");
            string zLevel = GetArgumentValueType(instance, "Z");
            GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>("Profile");
            // Whether the script waits for motion to finish is passed as argument text, not
            // decided here.
            string waitMotionDone = GetArgumentValueType(instance, "WaitMotionDone");

            string line = "Motion_RetractZ(" + StringUtils.ToString((int) mode) + ", " + zLevel + ", " + profileLink.Name + ", " + waitMotionDone + ")";
            segment.Lines.Add(line);
        }
    }
}
