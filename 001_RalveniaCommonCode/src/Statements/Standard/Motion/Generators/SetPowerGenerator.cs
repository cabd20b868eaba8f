using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_SetPower statement.
    /// </summary>
    public class SetPowerGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="SetPowerGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public SetPowerGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_SetPower statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The value is assigned straight to the controller property, so any expression the
            // argument text holds runs at that point.
            StatementInstance instance = segment.StatementInstance;

            string enable = GetArgumentValueType(instance, "Enable");

            segment.Lines.Add("Controller.PowerEnabled = " + enable);
        }
    }
}
