/*
 * Change-notifying store of custom statement definitions that exposes them as an array and lets
 * callers add, save or remove a definition.
 */
using System.ComponentModel;

using Ralvenia.Common.Code.Statements.Custom.Definition;

namespace Ralvenia.Common.Code.Statements.Custom
{
	public interface ICustomStatementDefinitionManager : INotifyPropertyChanged
    {
        CustomStatementDefinition[] Definitions { get; }

        void AddCustomStatementDefinition(CustomStatementDefinition customStatementDefinition);

        void SaveCustomStatementDefinition(CustomStatementDefinition customStatementDefinition);

        void RemoveCustomStatementDefinition(CustomStatementDefinition customStatementDefinition);
    }
}
