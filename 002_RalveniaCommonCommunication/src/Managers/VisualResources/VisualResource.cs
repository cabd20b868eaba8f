/*
 * Describes one visual resource (names, category, file list, offset and thumbnail) and handles its
 * manifest on disk. The constructor gives each instance a new GUID identifier. That identifier,
 * cleaned of illegal file characters, names both the manifest file and the resource's own folder
 * under the parent manager's ResourceFolder. Serialize writes every property into one "General"
 * section of a SerializationContainer, and Deserialize builds a new instance and restores them.
 * The file helpers write and read that text as ASCII.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VisualResources
{
    public class VisualResource: NotifierBase
    {
        public const string DefaultExtension = ".vresouce";

        /// <summary>
        /// Copied from the parent at construction and used only by GetResourceFolder.
        /// </summary>
        private readonly string baseResourceFolder;
        private string name;
        private string friendlyName;
        private string category;
        /// <summary>
        /// The manager stores bare file names here, relative to the folder from GetResourceFolder.
        /// </summary>
        private List<string> fileNames;
        private GplTransform offset;
        private string thumbnailImageName;

        public string Identifier
        { 
            get; private set; 
        }

        public string Name 
        {
            get { return name; }
            set { UpdateValue(value, ref name, "Name"); }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { UpdateValue(value, ref friendlyName, "FriendlyName"); }
        }

        public string Category
        {
            get { return category; }
            set { UpdateValue(value, ref category, "Category"); }
        }

        public string[] FileNames
        {
            get { return fileNames.ToArray(); }
            set { UpdateList(value, fileNames, "FileNames"); }
        }

        public string ThumbnailImageName
        {
            get { return thumbnailImageName; }
            set { UpdateValue(value, ref thumbnailImageName, "ThumbnailImageName"); }
        }

        public GplTransform Offset
        {
            get { return offset; }
            set { UpdateValue(value, ref offset, "Offset"); }
        }

        public VisualResource(VisualResourceManager parent)
        {
            baseResourceFolder = parent.ResourceFolder;
            // A fresh GUID for each instance; Deserialize overwrites it with the stored value.
            Identifier = Guid.NewGuid().ToString();
            fileNames = new List<string>();

            // New resources start with the identity transform as their offset.
            offset = GplTransform.Identity;
        }


        public static void SaveToFile(VisualResource resource, string folder)
        {
            string text = Serialize(resource);
            string defaultName = GetDefaultManifestFileName(resource);
            // Overwrites any existing manifest of the same name; the ASCII encoding matches
            // LoadFromFile.
            File.WriteAllText(Path.Combine(folder, defaultName), text, Encoding.ASCII);
        }
        
        public static string GetDefaultManifestFileName(VisualResource resource)
        {
            // Example: identifier "abc" gives "abc.vresouce"; characters that are illegal in file
            // names become '_'.
            return Ralvenia.Common.Core.Util.FileUtils.ReplaceIllegalCharacters(resource.Identifier, '_') + DefaultExtension;
        }


        public static string GetResourceFolder(VisualResource visualResource, bool createFolder = true)
        {
            // The folder name is the manifest name without its extension, so identifier "abc"
            // gives ResourceFolder\abc, which holds "abc.vresouce".
            string fileNameOnly = Path.GetFileNameWithoutExtension(GetDefaultManifestFileName(visualResource));
            string folder = Path.Combine(visualResource.baseResourceFolder, fileNameOnly);

            // With createFolder false the path is returned even if the folder does not exist.
            if (createFolder && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }


        public static VisualResource LoadFromFile(VisualResourceManager parent, string fileName)
        {
            string text =  File.ReadAllText(fileName, Encoding.ASCII);
            return Deserialize(parent, text);
        }

        public static string Serialize(VisualResource resource)
        {
            SerializationContainer container = new SerializationContainer("VisualResource");
            SerializationProperty general = container.Add("General");

            general.Add("Identifier", resource.Identifier);
            general.Add("Name", resource.Name);
            general.Add("FriendlyName", resource.FriendlyName);
            general.Add("Category", resource.Category);
            general.Add("Offset", resource.Offset);
            general.Add("ThumbnailImageName", resource.ThumbnailImageName);
            // The cast makes the call bind with the file names typed as a string sequence.
            general.Add("FileNames", (IEnumerable<string>)resource.FileNames);

            return Serializer.ToString(container);
        }

        public static VisualResource Deserialize(VisualResourceManager parent, string text)
        {
            SerializationContainer container = Serializer.FromString(text);
            SerializationProperty general = container.GetProperty("General");

            // The object initializer runs after the constructor, so the stored Identifier replaces
            // the new GUID and the resource points at its existing folder.
            VisualResource visualResource = new VisualResource(parent)
            {
                Identifier = general.GetAttribute<string>("Identifier"),
                Name = general.GetAttribute<string>("Name"),
                FriendlyName = general.GetAttribute<string>("FriendlyName"),
                Category = general.GetAttribute<string>("Category"),
                Offset = general.GetAttribute<GplTransform>("Offset"),
                ThumbnailImageName = general.GetAttribute<string>("ThumbnailImageName"),
                FileNames = general.GetAttributeList<string>("FileNames")
            };

            return visualResource;
        }
    }
}
