/*
 * Transition contract: a name, a type name, a settable target state with its name, display source
 * and sink integers, and saving into a container under a prefix.
 */
using System.ComponentModel;

using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
	public interface IStateTransition : INotifyPropertyChanged
    {
        string Name { get; set; }
        string TypeName { get; }

        ISequenceState Target { get; set; }
        string TargetName { get; }

        int DisplaySource { get; set; }
        int DisplaySink { get; set; }

        void Save(SerializationContainer container, string prefix);
	}
}
