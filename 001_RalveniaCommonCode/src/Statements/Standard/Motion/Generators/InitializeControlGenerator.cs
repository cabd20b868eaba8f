using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_InitializeControl statement.
    /// </summary>
    public class InitializeControlGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="InitializeControlGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public InitializeControlGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_InitializeControl statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The emitted script pauses 500 ms when Error_Code is negative, then initializes and
            // resets Error_Code to 0.
            StatementInstance instance = segment.StatementInstance;

            string enablePower = GetArgumentValueType(instance, "EnablePower");
            string homeRobot = GetArgumentValueType(instance, "HomeRobot");

            segment.Lines.Add("' If there is a pending error code, then we want to add a ");
            segment.Lines.Add("' slight delay to ensure the hardware settles before re-enabling power.");
            segment.Lines.Add("If Error_Code < 0 Then");
            segment.Lines.Add("   Thread.Sleep(500)");
            segment.Lines.Add("End If");
            segment.Lines.Add("");

            // The initialize call comes after the delay and before the reset so a pending error
            // still triggers the pause.
            segment.Lines.Add("Motion_InitializeControl(" + enablePower + ", " + homeRobot + ")");
            segment.Lines.Add("");
            segment.Lines.Add("' Clear the error tracking for the current thread");
            // Error_Code is cleared only after initialization has been emitted, so a later error
            // from that call is not yet visible here.
            segment.Lines.Add("Error_Code = 0");
        }
    }
}
