/*
 * A named, versioned block of binary data for statements, with change-notifying properties and a
 * round trip through a serialization container. OnSave writes each field as its own named property
 * with a Value attribute, storing the data as Base64, and OnLoad reads the fields back. Serialize
 * and Deserialize wrap these calls in a container named StatementResource and its text form.
 * Changing VersionNumber also stamps UpdateDate with the current time.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class StatementResource : PropertyNotifierBase
    {
        public const string DefaultFileExtension = ".resources";

        private Guid identifier;
        private string name;
        private string fileName;
        private string author;
        private string description;
        private byte[] data;
        private ResourceMode mode;
        private int versionNumber;
        private DateTime updateDate;
        private string category;

        public Guid Identifier
        {
            get => identifier;
            set => UpdateValue(value, ref identifier);
        }

        public string Name
        {
            get => name;
            set => UpdateValue(value, ref name);
        }
        public string Author
        {
            get => author;
            set => UpdateValue(value, ref author);
        }
        public string Description
        {
            get => description;
            set => UpdateValue(value, ref description);
        }

        public string FileName
        {
            get => fileName;
            set => UpdateValue(value, ref fileName);
        }

        public byte[] Data
        {
            get => data;
            set => UpdateValue(value, ref data);
        }

        public ResourceMode Mode
        {
            get => mode;
            set => UpdateValue(value, ref mode);
        }

        /// <summary>
        /// When UpdateValue returns true, UpdateDate is set to the local current time. Setting the
        /// same number again leaves the date unchanged.
        /// </summary>
        public int VersionNumber
        {
            get => versionNumber;
            set
            {
                if (UpdateValue(value, ref versionNumber))
                {
                    UpdateDate = DateTime.Now;
                }
            }
        }

        public DateTime UpdateDate
        {
            get => updateDate;
            set => UpdateValue(value, ref updateDate);
        }

        public string Category
        {
            get => category;
            set => UpdateValue(value, ref category);
        }

        /// <summary>
        /// Defaults are a new GUID, empty data, empty name and author, version 1 and the current
        /// time, written straight to the fields and bypassing UpdateValue. Description, FileName
        /// and Category start as null.
        /// </summary>
        public StatementResource(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            identifier = Guid.NewGuid();
            data = new byte[0];
            name = string.Empty;
            author = string.Empty;
            versionNumber = 1;
            updateDate = DateTime.Now;
        }

        /// <summary>
        /// The property names written here must match the names OnLoad reads.
        /// </summary>
        public void OnSave(SerializationContainer container)
        {
            var identifierProperty = container.Add("Identifier");
            identifierProperty.Add("Value", Identifier.ToString());

            var dateProperty = container.Add("UpdateDate");
            dateProperty.Add("Value", UpdateDate);

            var nameProperty = container.Add("Name");
            nameProperty.Add("Value", Name);

            var authorProperty = container.Add("Author");
            authorProperty.Add("Value", Author);

            var descriptionProperty = container.Add("Description");
            descriptionProperty.Add("Value", Description);

            var modeProperty = container.Add("Mode");
            modeProperty.Add("Value", Mode);
            modeProperty.Add("FileName", FileName);

            var dataProperty = container.Add("Data");
            // Null or empty data is written as an empty string, which OnLoad turns back into an
            // empty array, so a null Data comes back as an empty array.
            var dataString = (Data != null) && (Data.Length > 0) ?
                Convert.ToBase64String(Data) :
                string.Empty;
            dataProperty.Add("Value", dataString);

            var versionProperty = container.Add("Version");
            versionProperty.Add("Value", VersionNumber);

            var resourceCategoryProperty = container.Add("Category");
            resourceCategoryProperty.Add("Value", Category);
        }
        /// <summary>
        /// Identifier, Name, Author, Description, Mode and Data are read without null checks.
        /// Version, UpdateDate and Category are optional and fall back to 1, the current time and
        /// an empty string.
        /// </summary>
        public void OnLoad(SerializationContainer container)
        {
            string svalue;

            var identifierProperty = container.GetProperty("Identifier");
            svalue = identifierProperty.GetAttribute<string>("Value");
            // Guid.Parse throws FormatException when the text is not a GUID, which aborts the
            // load.
            Identifier = Guid.Parse(svalue);

            var nameProperty = container.GetProperty("Name");
            Name = nameProperty.GetAttribute<string>("Value");

            var authorProperty = container.GetProperty("Author");
            Author = authorProperty.GetAttribute<string>("Value");
            
            var descriptionProperty = container.GetProperty("Description");
            Description = descriptionProperty.GetAttribute<string>("Value");

            var modeProperty = container.GetProperty("Mode");
            Mode = modeProperty.GetAttribute<ResourceMode>("Value");
            FileName = modeProperty.GetAttribute<string>("FileName");

            var dataProperty = container.GetProperty("Data");
            svalue = dataProperty.GetAttribute<string>("Value");
            Data = String.IsNullOrEmpty(svalue) ? 
                new byte[0] : 
                Convert.FromBase64String(svalue);

            var versionProperty = container.GetProperty("Version");
            // VersionNumber is set before UpdateDate, so the time stamp from the VersionNumber
            // setter is then overwritten by the saved date or the current time.
            VersionNumber = versionProperty != null? versionProperty.GetAttribute<int>("Value") : 1;

            var updatedDateProperty = container.GetProperty("UpdateDate");
            UpdateDate = updatedDateProperty != null ? updatedDateProperty.GetAttribute<DateTime>("Value") : DateTime.Now;

            var resourceCategoryProperty = container.GetProperty("Category");
            Category = resourceCategoryProperty != null ? resourceCategoryProperty.GetAttribute<string>("Value") : string.Empty;
        }

        /// <summary>
        /// The container is named StatementResource. Deserialize reads the container without
        /// checking that name.
        /// </summary>
        public static string Serialize(StatementResource statementResource)
        {
            var container = new SerializationContainer("StatementResource");
            statementResource.OnSave(container);
            return Serializer.ToString(container);
        }
        /// <summary>
        /// Starts from a fresh resource, whose new GUID and current time are then replaced by the
        /// loaded values.
        /// </summary>
        public static StatementResource Deserialize(ILanguageService languageService, ILogService logService, string text)
        {
            var container = Serializer.FromString(text);
            var statementResource = new StatementResource(languageService, logService);
            statementResource.OnLoad(container);
            return statementResource;
        }
    }
}
