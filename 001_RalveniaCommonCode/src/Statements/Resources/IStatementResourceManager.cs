/*
 * Change-notifying store of statement resources, exposed as an array, with add, save and remove
 * operations.
 */
using System.ComponentModel;

namespace Ralvenia.Common.Code.Statements.Resources
{
	public interface IStatementResourceManager : INotifyPropertyChanged
    {
        StatementResource[] StatementResources { get; }

        void AddResource(StatementResource statementResource);

		void SaveResource(StatementResource statementResource);

		void RemoveResource(StatementResource statementResource);
    }
}
