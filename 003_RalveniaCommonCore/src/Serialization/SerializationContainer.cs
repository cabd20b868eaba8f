/*
 * Groups named partitions, each holding named properties, and keeps one partition active so that
 * property calls need no partition argument. The constructor creates and selects a "Primary
 * Partition", so a new container is ready at once. Property lookups and additions go to the
 * partition that was last added or selected, and adding a partition also makes it active.
 * Serializer writes the partitions in list order and, when reading, clears the default partition
 * and then selects the first one read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Core.Serialization
{
    public class SerializationContainer
    {
        public string Name
        {
            get;
            private set;
        }

        public SerializationPartition ActivePartition
        {
            get;
            private set;
        }

        public SerializationPartition[] Partitions
        {
            get
            {
                // Returns a new array, so the list changes only through Add, AddPartition and
                // Clear.
                return partitions.ToArray();
            }
        }

        public SerializationProperty[] Properties
        {
            get
            {
                return ActivePartition.Properties.ToArray();
            }
        }

        public SerializationContainer(string name)
        {
            partitions = new List<SerializationPartition>();
            AddPartition("Primary Partition");
            Name = name;
        }

        public void Add(SerializationPartition partition)
        {
            // Names are compared with ordinal, case-sensitive equality, so "A" and "a" count as
            // different partitions.
            if (partitions.Any(p => p.Name == partition.Name))
            {
                throw new InvalidOperationException("Partition name is not unique");
            }

            partitions.Add(partition);
        }

        public SerializationPartition AddPartition(string partitionName)
        {
            SerializationPartition newPartition = new SerializationPartition(partitionName);
            Add(newPartition);
            ActivePartition = newPartition;
            return newPartition;
        }

        public SerializationProperty GetProperty(string name)
        {
            return ActivePartition.Properties.FirstOrDefault(p => p.Name == name);
        }

        public void Add(SerializationProperty property)
        {
            if (ActivePartition.Properties.Any(p => p.Name == property.Name))
            {
                throw new InvalidOperationException("Property name is not unique");
            }

            ActivePartition.Add(property);
        }

        public SerializationProperty Add(string propertyName)
        {
            SerializationProperty newProperty = new SerializationProperty(propertyName);
            Add(newProperty);
            return newProperty;
        }

        public void SelectPartition(string name)
        {
            // A name that matches no partition finds null, and null is passed on as the active
            // partition.
            SerializationPartition partition = partitions.FirstOrDefault(p => p.Name == name);
            SelectPartition(partition);
        }

        public void SelectPartition(SerializationPartition partition)
        {
            ActivePartition = partition;
        }

        public void Clear()
        {
            // Removes every partition, the default one included, while ActivePartition still
            // refers to the last active object until another is selected.
            partitions.Clear();
        }

        private readonly List<SerializationPartition> partitions;
    }
}
