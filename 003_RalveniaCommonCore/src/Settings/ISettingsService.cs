namespace Ralvenia.Common.Core.Settings
{
    /// <summary>
    /// Describes the operations that a settings service must implement. A settings service is a service
    /// that is capable of reading and writing user settings. These settings can be user settings that are 
    /// then saved and enacted in future runs of an application for a given user, or application settings
    /// that are settings that apply consistently for either an application (e.g. verbose logging) or a deployment
    /// (e.g. default paths).
    /// <para/>
    /// Settings have a type, but they do not always encode to string nicely, depending on the type. Therefore
    /// all settings services must implement processing methods that translate a type into a settings value.
    /// <para/>
    /// A settings service (at a minimum) will not provide effectively defined default settings, which will
    /// have been defined by the more concrete client side extended service. The base implementation should
    /// only provide reading and writing capabilities.
    /// <para />
    /// Client applications should not be written against this interface. They should instead reference a 
    /// more concrete interface or provider.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Gets the specified setting. The designated
        /// type reflects the type you want the setting as to be returned.
        /// </summary>
        /// <typeparam name="T">The type of the setting.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <param name="defaultValue">The default value to return if the setting doesn't exist.</param>
        /// <returns>The setting value.</returns>
        T GetSetting<T>(string name, T defaultValue);

        /// <summary>
        /// The array form of GetSetting, returning defaultValue when the setting is absent.
        /// </summary>
        T[] GetSettingArray<T>(string name, T[] defaultValue);

        /// <summary>
        /// Sets a setting for the current user if the value is a different type T.
        /// Can throw an exception if the type T cannot be added to the settings database.
        /// </summary>
        /// <typeparam name="T">The type of the information.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <param name="value">The data, if different to the existing setting.</param>
        void UpdateSetting<T>(string name, T value);

        /// <summary>
        /// The array form of UpdateSetting, for types that need an array encoded into a single
        /// setting value.
        /// </summary>
        void UpdateSettingArray<T>(string name, T[] value);

        /// <summary>
        /// Determines whether (true) or not (false) the named setting exists in the users settings.
        /// </summary>
        /// <param name="name">The name of the setting to check.</param>
        /// <returns>True if the setting exists, false otherwise.</returns>
        bool DoesSettingExist(string name);
    }
}
