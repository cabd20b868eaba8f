/*
 * Forwards project-link initialization of a statement instance to the initializer supplied at
 * construction, adding no logic of its own. The initializer's behaviour for the given project
 * therefore decides the whole result.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.Defaults;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.StatementDefaults
{
		public class StatementDefaultService : IStatementDefaultService
		{
				private readonly StatementDefaultInitializer statementDefaultInitializer;

				public StatementDefaultService(StatementDefaultInitializer statementDefaultInitializer)
				{
						this.statementDefaultInitializer = statementDefaultInitializer;
				}

				public void InitializeProjectLinks(GplProject project, StatementInstance statementInstance)
				{
						statementDefaultInitializer.InitializeProjectLinks(project, statementInstance);
				}
		}
}
