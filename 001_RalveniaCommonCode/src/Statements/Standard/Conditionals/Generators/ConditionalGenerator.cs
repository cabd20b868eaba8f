/*
 * Base for generators that turn a conditional collection into code text; FormatConditional reads
 * the named input argument and lets ConditionalFormatter combine it, rendering each item through
 * its own Generate.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using DataTypes.Conditions;
    using Definition;
    using Instances;

    public abstract class ConditionalGenerator : StatementGeneratorBase
    {
        public ConditionalGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected string FormatConditional(string argumentIdentifier, StatementInstance instance)
        {
            var conditional = instance.GetInputArgument<ConditionalCollection>(argumentIdentifier);
            return ConditionalFormatter.Format(conditional, item => item.Generate());
        }
    }
}
