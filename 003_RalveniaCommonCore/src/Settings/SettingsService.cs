/*
 * Provides typed read and write access to string settings that an ISettingsPersister loads and
 * saves. Each public method takes one lock, loads the dictionary from the persister on first use
 * and then works on it. Every change, including a default written back on a read, is saved at once
 * through the persister. Values are converted with TypeDescriptor converters in the invariant
 * culture, and arrays are packed into one string before they are stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ralvenia.Common.Core.Settings
{
    public class SettingsService : ISettingsService
    {
        public SettingsService(ISettingsPersister settingsPersister)
        {
            this.settingsPersister = settingsPersister;
            lockObject = new object();
        }

        public T GetSetting<T>(string name, T defaultValue)
        {
            lock (lockObject)
            {
                CheckSettings();
                return GetSettingInternal(name, defaultValue);
            }
        }

        public T[] GetSettingArray<T>(string name, T[] defaultValue)
        {
            lock (lockObject)
            {
                CheckSettings();
                return GetSettingArrayInternal(name, defaultValue);
            }
        }

        public void UpdateSetting<T>(string name, T value)
        {
            lock (lockObject)
            {
                CheckSettings();
                UpdateSettingInternal(name, value);
            }
        }

        public void UpdateSettingArray<T>(string name, T[] value)
        {
            lock (lockObject)
            {
                CheckSettings();
                UpdateSettingArrayInternal(name, value);
            }
        }

        public bool DoesSettingExist(string name)
        {
            lock (lockObject)
            {
                CheckSettings();
                return settings.ContainsKey(name);
            }
        }

        /// <summary>
        /// Loads only while the dictionary is null, so every later call reuses the same dictionary
        /// and does not see changes made to the persisted store elsewhere.
        /// </summary>
        private void CheckSettings()
        {
            if (settings != null)
            {
                return;
            }

            settings = settingsPersister.Load();
        }

        private T GetSettingInternal<T>(string name, T defaultValue)
        {
            var converter = GetConverter<T>();
            if (converter is null)
            {
                return defaultValue; // can't convert type
            }

            var shouldSave = false;
            T result;
            // A missing name is stored with the default's text and saved, so reading a setting
            // also creates it.
            if (!settings.ContainsKey(name))
            {
                result = defaultValue;
                settings.Add(name, converter.ConvertToInvariantString(defaultValue));
                shouldSave = true;
            }
            else
            {
                var valueString = settings[name];
                try
                {
                    result = (T)converter.ConvertFromInvariantString(valueString);
                }
                catch
                {
                    // A stored value that fails to convert gives the default; its stored text is
                    // left as it was, and the dictionary is saved.
                    result = defaultValue;
                    shouldSave = true;
                }
            }

            if (shouldSave)
            {
                settingsPersister.Save(settings);
            }

            return result;
        }

        /// <summary>
        /// An array is stored as one string, with a comma after each item. For example, {1, 2}
        /// becomes "1,2,". A percent sign or comma inside an item is stored as "%25" or "%2C".
        /// Splitting drops empty entries, so the trailing comma adds no item. An empty array
        /// stores "", and that reads back as the default.
        /// </summary>
        private T[] GetSettingArrayInternal<T>(string name, T[] defaultValue)
        {
            var arrayString = GetSettingInternal<string>(name, null);
            // Missing and empty text both store the encoded default and return it.
            if (string.IsNullOrEmpty(arrayString))
            {
                UpdateSettingArrayInternal(name, defaultValue);
                return defaultValue;
            }

            var converter = GetConverter<T>();
            if (converter is null)
            {
                return defaultValue; // cannot convert type
            }

            var shouldSave = false;
            T[] result;
            try
            {
                var itemStrings = arrayString.Split(new[] { SettingArrayDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                var items = new List<T>();
                foreach (var istr in itemStrings)
                {
                    // Escapes are undone in the reverse of their encoding order: an item "a%2Cb"
                    // is stored as "a%252Cb", holds no "%2C", and the "%25" step turns it back
                    // into "a%2Cb".
                    var item = (T)converter.ConvertFromInvariantString(istr.Replace("%2C", ",").Replace("%25", "%"));
                    items.Add(item);
                }

                result = items.ToArray();
            }
            catch
            {
                // A single item that fails to convert discards the whole array; the encoded
                // default is written back and returned.
                UpdateSettingArrayInternal(name, defaultValue);
                shouldSave = true;
                result = defaultValue;
            }

            if (shouldSave)
            {
                settingsPersister.Save(settings);
            }

            return result;
        }

        private void UpdateSettingInternal<T>(string name, T value)
        {
            var converter = GetConverter<T>();
            if (converter is null)
            {
                return; // cannot convert type
            }

            var shouldSave = false;
            if (settings.ContainsKey(name))
            {
                var oldValue = settings[name];
                var newValue = converter.ConvertToInvariantString(value);
                // Compares the converted text, so writing a value equal to the stored one causes
                // no save.
                if (oldValue != newValue)
                {
                    settings[name] = newValue;
                    shouldSave = true;
                }
            }
            else
            {
                shouldSave = true;
                settings.Add(name, converter.ConvertToInvariantString(value));
            }

            if (shouldSave)
            {
                settingsPersister.Save(settings);
            }
        }

        private void UpdateSettingArrayInternal<T>(string name, T[] value)
        {
            var converter = GetConverter<T>();
            if (converter is null)
            {
                return; // cannot convert type
            }

            var arrayBuilder = new System.Text.StringBuilder();
            foreach (var item in value)
            {
                // Escaping "%" before "," keeps the "%" of each new "%2C" from being escaped a
                // second time.
                arrayBuilder.Append(converter.ConvertToInvariantString(item).Replace("%", "%25").Replace(",", "%2C"));
                arrayBuilder.Append(SettingArrayDelimiter);
            }
            // Goes through the string setting path, so an array whose packed text is unchanged is
            // not saved again.
            UpdateSettingInternal<string>(name, arrayBuilder.ToString());
        }

        private TypeConverter GetConverter<T>()
        {
            var type = typeof(T);
            return TypeDescriptor.GetConverter(type);
        }

        private const char SettingArrayDelimiter = ',';

        private readonly ISettingsPersister settingsPersister;

        /// <summary>
        /// Guards the dictionary and its first load; each public method holds it for its whole
        /// call, including any persister save.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// Null until the first public call loads it; after that it is the one dictionary that
        /// every read and write shares and that is passed whole to Save.
        /// </summary>
        private Dictionary<string, string> settings;
    }
}
