/*
 * Declares a contract for turning text keys and enum values into text for the current language,
 * switching that language and loading language files, optionally under a named resource.
 */
using System;

namespace Ralvenia.Common.Core.Language
{
    public interface ILanguageService
    {
        string CurrentLanguage { get; }

        bool TryGetLanguageText<T>(T value, out string translation) where T : Enum;
        void SetLanguage(string language);
        string GetLanguageText(string languageKey);
        string GetLanguageText<T>(T value) where T : Enum;
        /// <summary>
        /// Takes no value argument, so it returns an array of texts for the enum type T as a whole.
        /// </summary>
        string[] GetLanguageText<T>() where T : Enum;
        T GetEnumFromString<T>(string value) where T : Enum;
        Enum GetEnumFromString(Type enumType, string value);
        string GetLanguageText(Enum value);
        void LoadLanguageFile(string languageFile);
        void LoadLanguageFile(string languageResourceName, string languageFile);
        bool IsLanguageResourceLoaded(string languageResourceName);
        string GetCurrentLanguageFile(string languageFileBase);
    }
}
