/*
 * User-defined transition that adds a Configuration of Error or Conditional, error codes and a
 * conditional collection.
 */
using System.ComponentModel;

using Ralvenia.Common.Code.DataTypes.Conditions;

namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
	public interface IUserTransition : IStateTransition, INotifyPropertyChanged
	{
		UserTransitionConfiguration Configuration { get; set; }

		int[] ErrorCodes { get; set; }

		ConditionalCollection Conditional { get; set; }
	}
}
