using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes
{
    /// <summary>
    /// Named data item (sequence, state, transition, linked item) that saves itself into a
    /// serialization container under a key prefix. Items saved with their type information can be
    /// recreated as the right class by Deserialize.
    /// </summary>
    public abstract class DataTypeBase : PropertyNotifierBase, IDataTypeBase
    {
        #region Fields
        private string name;
        #endregion

        #region Properties
        public string Name
        {
            get => name;
            set => UpdateValue(value, ref name, nameof(Name));
        }
        #endregion

        #region Constructors
        protected DataTypeBase(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Writes the name; subclasses add their own data.
        /// </summary>
        public virtual void OnSave(SerializationContainer container, string prefix = "")
        {
            container.Add(prefix + "Name").Add("Value", Name ?? string.Empty);
        }

        /// <summary>
        /// Reads the name when the container holds one.
        /// </summary>
        public virtual void OnLoad(SerializationContainer container, string prefix = "")
        {
            var property = container.GetProperty(prefix + "Name");
            if (property != null)
            {
                Name = property.GetAttribute<string>("Value");
            }
        }

        /// <summary>
        /// Called by Deserialize once the whole item is loaded, e.g. to resolve references
        /// between its parts.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// The item with its type information as text, for Deserialize.
        /// </summary>
        public string Save(string prefix)
        {
            var container = new SerializationContainer("DataType");
            SaveTypeInformation(this, container, prefix);
            OnSave(container, prefix);
            return Serializer.ToString(container);
        }

        /// <summary>
        /// Records the item's class and name under the prefix, so Deserialize can rebuild it even
        /// when its OnSave writes no name.
        /// </summary>
        protected static void SaveTypeInformation(IDataTypeBase item, SerializationContainer container, string prefix)
        {
            var property = container.Add(prefix + "_TypeInformation");
            property.Add("Type", item.GetType().FullName);
            property.Add("Name", item.Name ?? string.Empty);
        }

        public static DataTypeBase Deserialize(ILanguageService languageService, ILogService logService, string text)
        {
            return Deserialize(languageService, logService, Serializer.FromString(text), "");
        }

        /// <summary>
        /// Creates the recorded class with the language and log services, restores its name, loads
        /// it and initializes it.
        /// </summary>
        public static DataTypeBase Deserialize(ILanguageService languageService, ILogService logService, SerializationContainer container, string prefix)
        {
            var property = container.GetProperty(prefix + "_TypeInformation");
            var typeName = property.GetAttribute<string>("Type");
            var type = FindType(typeName) ?? throw new InvalidOperationException("Unknown data type '" + typeName + "'");

            var item = (DataTypeBase)Activator.CreateInstance(type, languageService, logService);
            item.Name = property.GetAttribute("Name", string.Empty);
            item.OnLoad(container, prefix);
            item.Initialize();
            return item;
        }

        private static Type FindType(string typeName)
        {
            var type = Type.GetType(typeName);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = type ?? assembly.GetType(typeName);
            }

            return type;
        }
        #endregion
    }
}
