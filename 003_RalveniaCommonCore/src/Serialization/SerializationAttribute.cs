/*
 * Holds one name and string value pair, and converts the value on demand to a requested type with
 * that type's TypeDescriptor converter.
 */
using System.ComponentModel;

namespace Ralvenia.Common.Core.Serialization
{
    public class SerializationAttribute
    {
        public string Name
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public SerializationAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public T GetValue<T>()
        {
            // Parses with the invariant culture, so "1.5" reads the same on any machine; text the
            // converter cannot parse makes it throw rather than give a default.
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(Value);
        }
    }
}
