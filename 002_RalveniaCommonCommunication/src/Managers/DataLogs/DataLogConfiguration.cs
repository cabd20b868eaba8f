using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Common.Communication.Managers.DataLogs
{
    /// <summary>
    /// Represents a class that is used to encapsulate a data logger configuration.
    /// </summary>
    public class DataLogConfiguration : NotifierBase
    {
        /// <summary>
        /// Gets the default configuration extension.
        /// </summary>
        public const string DefaultExtension = ".pdlconfig";

        private readonly object lockObject;
        private readonly DataLoggerTriggerConfiguration triggerConfiguration;
        private readonly List<DataLoggerCollectionElement> collectionElements;
        private string name;

        /// <summary>
        /// Gets the unique configuration identifier.
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets or sets the name of the configuration.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { this.UpdateValue(value, ref name, "Name"); }
        }

        /// <summary>
        /// Gets the trigger configuration.
        /// </summary>
        public DataLoggerTriggerConfiguration TriggerConfiguration
        {
            get { return this.triggerConfiguration; }
        }

        /// <summary>
        /// Gets the collection elements.
        /// </summary>
        public DataLoggerCollectionElement[] CollectionElements
        {
            // Returns a snapshot copy taken under the lock, so it can be enumerated while elements
            // are replaced.
            get { lock (this.lockObject) return this.collectionElements.ToArray(); }
        }

        /// <summary>
        /// Occurs when an element is changed.
        /// </summary>
        public event EventHandler<EventArgs> ElementChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogConfiguration"/> class.
        /// </summary>
        public DataLogConfiguration()
        {
            // A fresh identifier is set here. Deserialize overwrites it with the stored one, which
            // is how the same configuration is matched across files.
            this.Identifier = Guid.NewGuid().ToString();
            this.lockObject = new object();
            this.triggerConfiguration = new DataLoggerTriggerConfiguration();
            this.collectionElements = new List<DataLoggerCollectionElement>();
        }

        /// <summary>
        /// Clears all collection elements.
        /// </summary>
        public void Clear()
        {
            lock (this.lockObject)
            {
                // Handlers are detached before removal so that discarded elements no longer raise
                // ElementChanged.
                foreach(var element in this.collectionElements)
                {
                    // Unsubscribe from event.
                    element.PropertyChanged -= this.CollectionElement_PropertyChanged;
                }
                this.collectionElements.Clear();
            }
        }

        /// <summary>
        /// Updates to the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration to update to.</param>
        public void Update(DataLogConfiguration configuration)
        {
            this.TriggerConfiguration.Update(configuration.TriggerConfiguration);
            // Copies each element instead of sharing it, so edits here do not change the source
            // configuration and its events do not reach this one.
            var elements = configuration.CollectionElements.Select(e => new DataLoggerCollectionElement(e)).ToArray();
            this.UpdateElements(elements);
        }

        /// <summary>
        /// updates to the specified collection of elements.
        /// </summary>
        /// <param name="elements">The elements to update to.</param>
        public void UpdateElements(IEnumerable<DataLoggerCollectionElement> elements)
        {
            lock (this.lockObject)
            {
                // Unsubscribe from the property change event.
                foreach (var element in this.collectionElements)
                {
                    // Handlers are detached from the old elements before the list is replaced, so
                    // old elements stop forwarding changes.
                    element.PropertyChanged -= this.CollectionElement_PropertyChanged;
                }

                // Add the new elements and subscribe to the property change event.
                this.collectionElements.Clear();
                // Adding the new elements after Clear means passing this.CollectionElements would
                // still work, because that property returns a copy.
                this.collectionElements.AddRange(elements);

                foreach (var element in this.collectionElements)
                {
                    element.PropertyChanged += this.CollectionElement_PropertyChanged;
                }

                // Raised while the lock is still held, so a handler that calls back into
                // UpdateElements on another thread would block.
                this.OnPropertyChanged("CollectionElements");
            }
        }

        private void CollectionElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The element is passed on as the sender, not this configuration.
            this.ElementChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Gets the configuration file name to saved or retrieved using the specified configuration and folder.
        /// </summary>
        public static string GetFileName(DataLogConfiguration configuration, string folder)
        {
            // The file name comes from the Identifier, not the Name. Renaming therefore keeps the
            // same file, and each identifier maps to exactly one file.
            string fileName = FileUtils.ReplaceIllegalCharacters(configuration.Identifier, '_');
            return Path.Combine(folder, fileName + DefaultExtension);
        }

        /// <summary>
        /// Saves the specified configuration to the specified folder.
        /// </summary>
        public static void SaveToFile(DataLogConfiguration configuration, string folder)
        {
            string text = Serialize(configuration);
            // Written as UTF-8, so every character of the name is kept; files written earlier as
            // ASCII read the same.
            File.WriteAllText(GetFileName(configuration, folder), text, Encoding.UTF8);
        }

        /// <summary>
        /// Loads a configuration from the specified file.
        /// </summary>
        public static DataLogConfiguration LoadFromFile(string fileName)
        {
            // Read as UTF-8 to match SaveToFile.
            string text = File.ReadAllText(fileName, Encoding.UTF8);
            return Deserialize(text);
        }

        /// <summary>
        /// Serializes the specified configuration.
        /// </summary>
        public static string Serialize(DataLogConfiguration configuration)
        {
            // Serialize the configuration.
            var configurationContainer = new SerializationContainer("DataLogConfiguration");
            // The order of sections and partitions here must match Deserialize, which selects them
            // by the same names.
            var general = configurationContainer.Add("General");
            general.Add("Identifier", configuration.Identifier);
            general.Add("Name", configuration.Name);

            // Serialize the trigger configuration.
            configurationContainer.AddPartition("DataLoggerTriggerConfiguration");
            DataLoggerTriggerConfiguration.Save(configuration.TriggerConfiguration, configurationContainer);

            // Serialize the collection elements.
            configurationContainer.AddPartition("DataLoggerCollectionElement");
            var elements = configurationContainer.Add("Elements");
            // ElementCount tells Deserialize how many "Element_i" entries to read.
            elements.Add("ElementCount", configuration.CollectionElements.Length);
            // CollectionElements makes a new copy on each access inside this loop. The count could
            // differ from ElementCount if the elements are replaced while the loop runs.
            for (var i = 0; i < configuration.CollectionElements.Length; i++)
            {
                // Entries are named by index from 0. For example, three elements are written as
                // Element_0, Element_1 and Element_2.
                string name = "Element_" + StringUtils.ToString(i);
                DataLoggerCollectionElement.Save(configuration.CollectionElements[i], elements, name);
            }

            // Finally serialize the text.
            return Serializer.ToString(configurationContainer);
        }

        /// <summary>
        /// Deserializes a configuration from the specified text.
        /// </summary>
        public static DataLogConfiguration Deserialize(string text)
        {
            var configuration = new DataLogConfiguration();
            var configurationContainer = Serializer.FromString(text);

            // Load the general settings.
            var general = configurationContainer.GetProperty("General");
            // Replaces the new GUID from the constructor with the stored identifier.
            configuration.Identifier = general.GetAttribute<string>("Identifier");
            configuration.Name = general.GetAttribute<string>("Name");

            // Load the trigger configuration.
            configurationContainer.SelectPartition("DataLoggerTriggerConfiguration");
            DataLoggerTriggerConfiguration.Load(configuration.TriggerConfiguration, configurationContainer);

            // Load the collection elements.
            configurationContainer.SelectPartition("DataLoggerCollectionElement");
            var elements = configurationContainer.GetProperty("Elements");
            int elementCount = elements.GetAttribute<int>("ElementCount");
            var collectionElements = new List<DataLoggerCollectionElement>();
            // Reads exactly ElementCount entries. An entry name that is missing fails inside Load.
            for(var i = 0; i < elementCount; i++)
            {
                string name = "Element_" + StringUtils.ToString(i);
                var collectionElement = new DataLoggerCollectionElement();
                DataLoggerCollectionElement.Load(collectionElement, elements, name);
                collectionElements.Add(collectionElement);
            }
            // UpdateElements is used so that change handlers get attached to the loaded elements.
            configuration.UpdateElements(collectionElements);
            return configuration;
        }
    }
}
