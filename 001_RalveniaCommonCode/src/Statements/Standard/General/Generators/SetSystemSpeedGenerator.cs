using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{

    /// <summary>
    /// Creates a new instance of the <see cref="SetSystemSpeedGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class SetSystemSpeedGenerator : StatementGeneratorBase
    {
        public SetSystemSpeedGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        /// <summary>
        /// Emits one assignment to Controller.SystemSpeed. Example: a speed of 50 gives
        /// "Controller.SystemSpeed = 50".
        /// </summary>
        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var speed = GetArgumentValueType(instance, "Speed");

            segment.Lines.Add("Controller.SystemSpeed = " + speed);
        }
    }
}
