/*
 * Stores a property's attributes as name and string value pairs and converts typed values to and
 * from those strings. Each Add overload turns its value into text and rejects a name that is
 * already present. The three GetAttribute forms find an attribute by name and convert it through
 * SerializationAttribute.GetValue; they differ only in what they do when the name is missing. A
 * sequence is flattened into a Name_Count attribute plus one Name_ attribute per index, and
 * GetAttributeList reads these back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Serialization
{
    public class SerializationProperty
    {
        public string Name
        {
            get;
            private set;
        }

        public SerializationAttribute[] Attributes
        {
            get
            {
                return attributes.ToArray();
            }
        }

        public SerializationProperty(string name)
        {
            attributes = new List<SerializationAttribute>();
            Name = name;
        }

        /// <summary>
        /// Returns false and leaves value at default(T) when the name is absent; a value that is
        /// present but cannot be converted throws from the converter instead of returning false.
        /// </summary>
        public bool GetAttribute<T>(string name, out T value)
        {
            value = default(T);
            SerializationAttribute attribute = attributes.FirstOrDefault(a => a.Name == name);
            if (attribute != null)
            {
                value = attribute.GetValue<T>();
            }

            return attribute != null;
        }

        /// <summary>
        /// Falls back to defaultValue only when the attribute is missing, not when its text fails
        /// to convert.
        /// </summary>
        public T GetAttribute<T>(string name, T defaultValue)
        {
            T result = defaultValue;
            SerializationAttribute attribute = attributes.FirstOrDefault(a => a.Name == name);
            if (attribute != null)
            {
                result = attribute.GetValue<T>();
            }

            return result;
        }

        /// <summary>
        /// A missing attribute gives default(T), so an absent int reads as 0 and cannot be told
        /// apart from a stored 0.
        /// </summary>
        public T GetAttribute<T>(string name)
        {
            T result = default(T);
            SerializationAttribute attribute = attributes.FirstOrDefault(a => a.Name == name);
            if (attribute != null)
            {
                result = attribute.GetValue<T>();
            }

            return result;
        }

        public T[] GetAttributeList<T>(string name)
        {
            // For the name "Tags", this reads Tags_Count and then one attribute per index, named
            // "Tags_" followed by StringUtils.ToString of that index, which are the names the
            // sequence Add overloads write. A missing count reads as 0 and gives an empty array,
            // and a missing item within the count becomes default(T).
            int count = GetAttribute<int>(name + "_Count");
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = GetAttribute<T>(name + "_" + StringUtils.ToString(i));
            }

            return items;
        }

        public void Add(SerializationAttribute attribute)
        {
            if (attributes.Any(a => a.Name == attribute.Name))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            attributes.Add(attribute);
        }

        public void Add(string attributeName, string attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            attributes.Add(new SerializationAttribute(attributeName, attributeValue));
        }

        public void Add(string attributeName, int attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            // StringUtils turns int, float, double, bool and Enum values into text; GetAttribute
            // later reads that text back with the requested type's invariant-culture
            // TypeDescriptor converter.
            attributes.Add(new SerializationAttribute(attributeName, StringUtils.ToString(attributeValue)));
        }

        public void Add(string attributeName, float attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            attributes.Add(new SerializationAttribute(attributeName, StringUtils.ToString(attributeValue)));
        }

        public void Add(string attributeName, double attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            attributes.Add(new SerializationAttribute(attributeName, StringUtils.ToString(attributeValue)));
        }

        public void Add(string attributeName, bool attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            attributes.Add(new SerializationAttribute(attributeName, StringUtils.ToString(attributeValue)));
        }

        public void Add(string attributeName, GplTransform attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            // GplTransform is turned into text with the invariant-culture converter for its type,
            // the same converter GetValue looks up when reading it back.
            string attributeValueString = TypeDescriptor.GetConverter(typeof(GplTransform)).ConvertToInvariantString(attributeValue);
            attributes.Add(new SerializationAttribute(attributeName, attributeValueString));
        }

        public void Add(string attributeName, Guid attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            // Guid.ToString gives the default hyphenated 32-digit form, which GuidConverter can
            // parse.
            string attributeValueString = attributeValue.ToString();
            attributes.Add(new SerializationAttribute(attributeName, attributeValueString));
        }

        public void Add(string attributeName, IEnumerable<string> attributeValue)
        {
            // Writes Name_Count first and then one attribute per item through the checked Add
            // overloads. If any of these names is already taken, the call throws partway through
            // and leaves the attributes added before it in place.
            Add(attributeName + "_Count", attributeValue.Count());
            for (int i = 0; i < attributeValue.Count(); i++)
            {
                Add(attributeName + "_" + StringUtils.ToString(i), attributeValue.ElementAt(i));
            }
        }

        public void Add(string attributeName, IEnumerable<double> attributeValue)
        {
            Add(attributeName + "_Count", attributeValue.Count());
            for (int i = 0; i < attributeValue.Count(); i++)
            {
                Add(attributeName + "_" + StringUtils.ToString(i), attributeValue.ElementAt(i));
            }
        }

        public void Add(string attributeName, IEnumerable<int> attributeValue)
        {
            Add(attributeName + "_Count", attributeValue.Count());
            for (int i = 0; i < attributeValue.Count(); i++)
            {
                Add(attributeName + "_" + StringUtils.ToString(i), attributeValue.ElementAt(i));
            }
        }

        public void Add(string attributeName, Enum attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            // Every enum type binds to this overload through the Enum base class; GetAttribute
            // with the enum type reads the text back through that enum's converter.
            attributes.Add(new SerializationAttribute(attributeName, StringUtils.ToString(attributeValue)));
        }

        public void Add(string attributeName, DateTime attributeValue)
        {
            if (attributes.Any(a => a.Name == attributeName))
            {
                throw new InvalidOperationException("Attribute name is not unique");
            }

            // Uses a fixed invariant pattern with 24-hour time to whole seconds, so fractions of a
            // second and the DateTimeKind do not survive a round trip.
            attributes.Add(new SerializationAttribute(attributeName, attributeValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        }

        private readonly List<SerializationAttribute> attributes;
    }
}
