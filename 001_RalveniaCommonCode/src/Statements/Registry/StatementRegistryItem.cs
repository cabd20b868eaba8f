/*
 * Bundles one statement definition with its validator, generator and argument initializer.
 * StatementRegistry stores these bundles and returns parts of them to callers. All four are set
 * once, at construction.
 */
using Ralvenia.Common.Code.Statements.Definition;

namespace Ralvenia.Common.Code.Statements.Registry
{
	public class StatementRegistryItem
	{
		public StatementDefinitionBase Statement { get; private set; }

		public StatementValidatorBase Validator { get; private set; }

		public StatementGeneratorBase Generator { get; private set; }

		public StatementArgumentInitializerBase Initializer { get; private set; }

		public StatementRegistryItem(StatementDefinitionBase statement, StatementValidatorBase validator,
			StatementGeneratorBase generator, StatementArgumentInitializerBase initializer)
		{
			this.Statement = statement;
			this.Validator = validator;
			this.Generator = generator;
			this.Initializer = initializer;
		}
	}
}
