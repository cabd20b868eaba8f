using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.StatementDefaults
{
    /// <summary>
    /// Defines the contract for the statement default service.
    /// </summary>
    public interface IStatementDefaultService
    {
        /// <summary>
        /// Initializes the project links.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="statementInstance">The statement instance.</param>
        void InitializeProjectLinks(GplProject project, StatementInstance statementInstance);
    }
}
