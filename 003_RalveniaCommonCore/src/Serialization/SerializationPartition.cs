/*
 * Keeps a named, ordered list of properties whose names must be unique within the partition.
 * Properties returns a new array, so the list changes only through the two Add methods. Serializer
 * writes the properties in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Core.Serialization
{
    public class SerializationPartition
    {
        public string Name
        {
            get;
            private set;
        }

        public SerializationProperty[] Properties
        {
            get
            {
                return properties.ToArray();
            }
        }


        public SerializationPartition(string name)
        {
            properties = new List<SerializationProperty>();
            Name = name;
        }

        public SerializationProperty GetProperty(string name)
        {
            // Returns null when no property has exactly that name; the comparison is
            // case-sensitive.
            return properties.FirstOrDefault(p => p.Name == name);
        }

        public void Add(SerializationProperty property)
        {
            if (properties.Any(p => p.Name == property.Name))
            {
                throw new InvalidOperationException("Property name is not unique");
            }

            properties.Add(property);
        }

        public SerializationProperty Add(string propertyName)
        {
            SerializationProperty newProperty = new SerializationProperty(propertyName);
            Add(newProperty);
            return newProperty;
        }

        private readonly List<SerializationProperty> properties;
    }
}
