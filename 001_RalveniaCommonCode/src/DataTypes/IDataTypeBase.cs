/*
 * Named data type that saves to and loads from a serialization container, with an optional key
 * prefix.
 */
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Code.DataTypes
{
	public interface IDataTypeBase
    {
        string Name { get; set; }
        void OnSave(SerializationContainer container, string prefix = "");
        void OnLoad(SerializationContainer container, string prefix = "");
	}
}
