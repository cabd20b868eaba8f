/*
 * Input argument that saves to and loads from one serialization property.
 */
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.Statements.Definition.Inputs
{
	public interface ISerializableInputArgument
    {
        void Save(SerializationProperty property);
        void Load(SerializationProperty property);
    }
}
