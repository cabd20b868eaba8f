/*
 * Keeps a key-to-text translation table filled from XML language files, and looks text up by key,
 * by enum value, or in reverse from text back to an enum value. The language may be chosen only
 * before any file is loaded; after that SetLanguage throws. GetCurrentLanguageFile derives a
 * per-language file name from the current language. Each load merges its Key elements into the
 * shared table, with later files overriding earlier ones. Enum lookups use keys of the form
 * Enum_{TypeName}_{ValueName}, and a missing key comes back unchanged as the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Core.Language
{
    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// Only these two codes pass SetLanguage; any other value throws.
        /// </summary>
        private readonly List<string> allowedLanguages;
        private readonly ILogSource logSource;
        private readonly object lockObject;
        /// <summary>
        /// Filled by LoadLanguageFile. As soon as it is non-empty, SetLanguage refuses to change
        /// the language.
        /// </summary>
        private readonly List<string> loadedLanguageResources;
        private readonly Dictionary<string, string> translationTable;

        public string CurrentLanguage
        {
            get;
            private set;
        }

        public LanguageService(ILogService logService)
        {
            this.logSource = logService.GetLogSource(typeof(LanguageService).Name);
            this.lockObject = new object();
            this.translationTable = new Dictionary<string, string>();
            this.loadedLanguageResources = new List<string>();
            this.allowedLanguages = new List<string>
            {
                "en",
                "de"
            };
            // Runs before anything can be loaded, so CurrentLanguage is "en" right after
            // construction.
            this.SetLanguage("en");
        }

        public void SetLanguage(string language)
        {
            lock (lockObject)
            {
                bool hasLoadedResources = this.loadedLanguageResources.Count > 0;
                // Text already merged into the table would stay in the previous language, so
                // switching after the first load throws.
                if (hasLoadedResources)
                {
                    throw new InvalidOperationException();
                }
                // Only the check is normalized. " DE " passes as "de", but CurrentLanguage stores
                // the raw " DE ", and GetCurrentLanguageFile embeds that unchanged. A null
                // argument throws from Trim.
                string text = language.Trim().ToLower();
                bool isUnsupported = !this.allowedLanguages.Contains(text);
                if (isUnsupported)
                {
                    throw new InvalidOperationException("Unsupported language: " + text);
                }
                this.CurrentLanguage = language;
            }
        }

        public string GetLanguageText(string languageKey)
        {
            string result;
            if (languageKey == null)
            {
                // A null key gives an empty string and writes no log entry.
                result = string.Empty;
            }
            else
            {
                string text;
                bool isMissing = !this.translationTable.TryGetValue(languageKey, out text);
                if (isMissing)
                {
                    // A missing key is logged at Information level and returned as the text
                    // itself; TryGetLanguageText relies on this to detect a miss.
                    this.logSource.Log(LogLevel.Information, "Missing key " + languageKey, string.Empty);
                    result = languageKey;
                }
                else
                {
                    result = text;
                }
            }
            return result;
        }

        public string GetLanguageText<T>(T value) where T : Enum
        {
            // For an enum type Color, the value Red gives the key "Enum_Color_Red". The value is
            // formatted by its ToString, so an undefined numeric value puts the number into the
            // key.
            string languageKey = string.Format("Enum_{0}_{1}", typeof(T).Name, value);
            return this.GetLanguageText(languageKey);
        }

        public bool TryGetLanguageText<T>(T value, out string translation) where T : Enum
        {
            string languageKey = string.Format("Enum_{0}_{1}", typeof(T).Name, value);
            translation = this.GetLanguageText(languageKey);
            // Reports false whenever the text equals the key, so a translation that matches its
            // own key counts as missing.
            return translation != languageKey;
        }

        public string[] GetLanguageText<T>() where T : Enum
        {
            List<string> list = new List<string>();
            // Texts come back in the order Enum.GetValues returns the values, one entry per value.
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                string languageText = this.GetLanguageText<T>(value);
                list.Add(languageText);
            }
            return list.ToArray();
        }

        public T GetEnumFromString<T>(string value) where T : Enum
        {
            var translations = Enum.GetValues(typeof(T)).Cast<T>();
            foreach (T translation in translations)
            {
                // A linear scan in which the first value whose text matches wins. An untranslated
                // value matches when the input equals its raw key string.
                if (this.GetLanguageText<T>(translation) == value)
                {
                    return translation;
                }
            }

            // No match returns default(T), the zero value, even when the enum defines no member
            // with value zero.
            return default(T);
        }

        public Enum GetEnumFromString(Type enumType, string value)
        {
            var array = enumType.GetEnumValues();
            // This is the fallback result. An enum with no members makes GetValue(0) throw.
            var firstValue = (Enum)array.GetValue(0);

            var names = enumType.GetEnumNames();
            foreach (string name in names)
            {
                // Builds the key from the member name instead of the value, in the same format as
                // the generic overloads.
                string languageKey = string.Format("Enum_{0}_{1}", enumType.Name, name);
                string languageValue = this.GetLanguageText(languageKey);
                if (languageValue == value)
                {
                    return (Enum)Enum.Parse(enumType, name);
                }
            }

            // Unlike the generic overload, which returns default(T), this one falls back to the
            // first element of GetEnumValues.
            return firstValue;
        }

        public string GetLanguageText(Enum value)
        {
            string languageKey = string.Format("Enum_{0}_{1}", value.GetType().Name, value);
            return this.GetLanguageText(languageKey);
        }

        public void LoadLanguageFile(string languageFile)
        {
            this.LoadLanguageFile(languageFile, languageFile);
        }

        public void LoadLanguageFile(string languageResourceName, string languageFile)
        {
            lock (this.lockObject)
            {
                // The name is recorded before parsing, so even a file that fails to load counts as
                // loaded and blocks later language changes.
                if (!this.loadedLanguageResources.Contains(languageResourceName))
                {
                    this.loadedLanguageResources.Add(languageResourceName);
                }
                try
                {
                    XDocument xdocument = XDocument.Load(languageFile);
                    // Keys whose Name appears more than once in this file are only reported as
                    // warnings. A Key element without a Name attribute throws and ends up in the
                    // catch below.
                    List<string> duplicateKeys = (from y in (from s in (from e in xdocument.Root.Elements("Key")
                                                               select e.Attribute("Name").Value) group s by s into g where g.Count() > 1 select g).ToList()
                                         select y.Key).ToList();
                    foreach (string duplicateKey in duplicateKeys)
                    {
                        this.logSource.Log(LogLevel.Warning, "Duplicate Key: " + duplicateKey, string.Empty);
                    }
                    // Within one file the last Key with a given Name wins. Value is the element's
                    // text content.
                    Dictionary<string, string> dictionary = xdocument.Root.Elements("Key").GroupBy(e => e.Attribute("Name").Value).ToDictionary(g => g.Key, g => g.Last().Value);
                    foreach (KeyValuePair<string, string> keyValuePair in dictionary)
                    {
                        // Keys already in the table from earlier files are overwritten, so the
                        // most recently loaded file takes precedence.
                        if (this.translationTable.ContainsKey(keyValuePair.Key))
                        {
                            this.logSource.DebugLog("duplicate key found - " + keyValuePair.Key, string.Empty);
                            this.translationTable[keyValuePair.Key] = keyValuePair.Value;
                        }
                        else
                        {
                            this.translationTable.Add(keyValuePair.Key, keyValuePair.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing file or malformed XML, is logged and
                    // swallowed; the caller gets no exception.
                    this.logSource.Log(ex, string.Empty);
                }
            }
        }

        public bool IsLanguageResourceLoaded(string languageResourceName)
        {
            bool result;
            lock (this.lockObject)
            {
                result = this.loadedLanguageResources.Contains(languageResourceName);
            }
            return result;
        }

        public string GetCurrentLanguageFile(string languageFileBase)
        {
            // For "data/texts.xml" with language "de", the result is "texts-de.xml".
            // GetFileNameWithoutExtension drops the directory part, so it is not kept.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(languageFileBase);
            string extension = Path.GetExtension(languageFileBase);
            return string.Format("{0}-{1}{2}", fileNameWithoutExtension, this.CurrentLanguage, extension);
        }
    }
}
