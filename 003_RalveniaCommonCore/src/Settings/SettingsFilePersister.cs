using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Settings
{
    /// <summary>
    /// Keeps the settings in one text file in the Serializer format: each setting is a
    /// name=value line of a single property. A missing file loads as no settings.
    /// </summary>
    public class SettingsFilePersister : ISettingsPersister
    {
        private const string ContainerName = "Settings";

        private readonly string file;

        public SettingsFilePersister(string file)
        {
            this.file = file;
        }

        public Dictionary<string, string> Load()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            // A missing file gives an empty dictionary, not an error.
            if (!File.Exists(file))
            {
                return settings;
            }

            SerializationContainer container = Serializer.FromString(File.ReadAllText(file));
            SerializationProperty property = container.GetProperty(ContainerName);
            // A file without the Settings property also loads as no settings.
            if (property != null)
            {
                foreach (SerializationAttribute attribute in property.Attributes)
                {
                    // The indexer keeps the last value of a repeated name instead of throwing.
                    settings[attribute.Name] = attribute.Value;
                }
            }

            return settings;
        }

        public void Save(Dictionary<string, string> settings)
        {
            // Load looks for a property of this same name, so both uses of ContainerName must stay
            // equal.
            SerializationContainer container = new SerializationContainer(ContainerName);
            SerializationProperty property = container.Add(ContainerName);
            foreach (KeyValuePair<string, string> setting in settings)
            {
                property.Add(setting.Key, setting.Value);
            }

            // The whole file is rewritten, so settings left out of the dictionary are dropped.
            FileUtils.WriteAllText(file, Serializer.ToString(container));
        }
    }
}
