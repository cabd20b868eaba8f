/*
 * Contract for an input argument value that writes itself into a SerializationProperty and reads
 * itself back from one.
 */
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public interface ISerializableInputArgument
    {
        #region Methods
        void Save(SerializationProperty property);
        void Load(SerializationProperty property);
        #endregion
    }
}
