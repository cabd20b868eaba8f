/*
 * Holds a reference to a linked object as a type name plus a cached name, and writes and reads
 * that pair as two serialization attributes. On load it resolves the stored type name, creates an
 * instance with the shared language and log services, and gives the new object the cached name.
 * While an object is attached through Data, its Name changes are raised again as a Value change,
 * so listeners of this reference see renames.
 */
using System;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes
{
    public class LinkableTypeReference : NotifierBase, ISerializableInputArgument
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private LinkableType data;

        public string TypeName { get; private set; }

        public string CacheName { get; set; }

        /// <summary>
        /// The setter unhooks the handler from the previous object before hooking the new one, so a
        /// replaced object no longer raises Value changes here; null is allowed on either side.
        /// </summary>
        public LinkableType Data
        {
            get { return data; }
            set
            {
                if (data != null)
                    data.PropertyChanged -= Data_PropertyChanged;

                data = value;

                if (data != null)
                    data.PropertyChanged += Data_PropertyChanged;
            }
        }

        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
                OnPropertyChanged("Value");
        }

        public LinkableTypeReference(ILanguageService languageService, ILogService logService)
        {
            this.languageService = languageService;
            this.logService = logService;
        }

        public LinkableTypeReference(ILanguageService languageService, ILogService logService, Type type)
            : this(languageService, logService)
        {
            TypeName = type.FullName;
        }

        public LinkableTypeReference(ILanguageService languageService, ILogService logService, string linkName, string linkType)
            : this(languageService, logService)
        {
            CacheName = linkName;
            TypeName = linkType;
        }

        public void Save(SerializationProperty property)
        {
            property.Add("LinkType", TypeName);
            // When nothing is attached an empty string is written, and Load then skips creating an
            // object.
            property.Add("LinkValue", Data?.Name ?? string.Empty);
        }

        public void Load(SerializationProperty property)
        {
            TypeName = property.GetAttribute<string>("LinkType");
            CacheName = property.GetAttribute<string>("LinkValue");

            if (string.IsNullOrEmpty(CacheName) == false)
            {
                var type = ResolveType(TypeName);
                // Activator needs a public constructor on the resolved type that takes the
                // language service and the log service, in that order.
                Data = (LinkableType)Activator.CreateInstance(type, new object[] { languageService, logService });
                Data.Name = CacheName;
            }
        }

        /// <summary>
        /// Tries Type.GetType first, then each loaded assembly in enumeration order, and returns
        /// the first match, or null when no assembly defines the name.
        /// </summary>
        private static Type ResolveType(string typeName)
        {
            var type = System.Type.GetType(typeName);
            if (type != null)
                return type;

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }

            return null;
        }
    }
}
