/*
 * Contract for a sequence state: a named, change-notifying data type with a success transition, an
 * error transition, an ordered list of user transitions and an ordered list of statement
 * instructions. Both lists support add, remove, insert at an index, and move from one index to
 * another.
 */
using System.ComponentModel;

using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Common.Code.DataTypes.Sequence.States
{
	public interface ISequenceState : IDataTypeBase, INotifyPropertyChanged
	{
		IStateTransition SuccessTransition { get; }
		IStateTransition ErrorTransition { get; }

		IUserTransition[] UserTransitions { get; }

		StatementInstance[] Instructions { get; }

		void AddStatement(StatementInstance statementInstance);
		void RemoveStatement(StatementInstance statementInstance);

		void MoveStatement(int oldIndex, int newIndex);

        void InsertStatement(int index, StatementInstance statementInstance);

		void MoveUserTransition(int oldIndex, int newIndex);

		void AddUserTransition(IUserTransition transition);
		void RemoveUserTransition(IUserTransition transition);

        void InsertUserTransition(int index, IUserTransition transition);
    }
}
