using System.Collections.Generic;

namespace Ralvenia.Common.Core.Settings
{
    /// <summary>
    /// Represents a service that can save and load a collection of settings.
    /// </summary>
    public interface ISettingsPersister
    {
        /// <summary>
        /// Saves the specified settings collection.
        /// </summary>
        void Save(Dictionary<string, string> settings);

        /// <summary>
        /// Loads and returns a collection of settings.
        /// </summary>
        Dictionary<string, string> Load();
    }
}
