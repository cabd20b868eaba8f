/*
 * Holds the metadata of one virtual display resource (identifier, names, category, file list,
 * thumbnail and transform offset), with change notification through NotifierBase, and stores it as
 * an ASCII text manifest. Serialize puts every value under a single "General" property of a
 * "VirtualResource" container, and Deserialize reads that property back into a new instance.
 * SaveToFile and LoadFromFile wrap these two with file reads and writes. The manifest file name
 * and the resource folder are both built from Identifier, so a loaded resource finds the same
 * folder it had when saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VirtualDisplays
{
    public class VirtualResource : NotifierBase
    {
        /// <summary>
        /// GetDefaultManifestFileName appends this extension, and GetResourceFolder strips it off
        /// again to get the folder name.
        /// </summary>
        public const string DefaultExtension = ".vresouce";

        /// <summary>
        /// Taken from the parent manager at construction; GetResourceFolder places each resource's
        /// folder under it.
        /// </summary>
        private readonly string baseResourceFolder;

        private string name;
        private string friendlyName;
        private string category;
        private List<string> fileNames;

        private GplTransform offset;
        private string thumbnailImageName;

        /// <summary>
        /// The constructor assigns a fresh GUID string, and Deserialize overwrites it with the
        /// stored value, which keeps the manifest name and folder stable across save and load.
        /// </summary>
        public string Identifier { get; private set; }

        public string Name
        {
            get { return name; }
            set { UpdateValue(value, ref name); }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { UpdateValue(value, ref friendlyName); }
        }

        public string Category
        {
            get { return category; }
            set { UpdateValue(value, ref category); }
        }

        public string[] FileNames
        {
            // Returns a copy, so editing the returned array does not change the resource; assign a
            // new array to update it.
            get { return fileNames.ToArray(); }
            set { UpdateList(value, fileNames); }
        }

        public string ThumbnailImageName
        {
            get { return thumbnailImageName; }
            set { UpdateValue(value, ref thumbnailImageName); }
        }

        public GplTransform Offset
        {
            get { return offset; }
            set { UpdateValue(value, ref offset); }
        }

        public VirtualResource(VirtualDisplayManager parent)
        {
            this.baseResourceFolder = parent.ResourceFolder;
            Identifier = Guid.NewGuid().ToString();
            fileNames = new List<string>();

            offset = GplTransform.Identity;
        }

        public static void SaveToFile(VirtualResource resource, string folder)
        {
            string text = Serialize(resource);
            string fileName = GetDefaultManifestFileName(resource);

            // An existing manifest for the same identifier is overwritten; characters outside
            // ASCII are written as '?'.
            File.WriteAllText(Path.Combine(folder, fileName), text, System.Text.Encoding.ASCII);
        }

        public static string GetDefaultManifestFileName(VirtualResource resource)
        {
            // For example, an identifier "abc" with nothing to replace gives "abc.vresouce".
            return resource.Identifier.ReplaceIllegalCharacters('_') + DefaultExtension;
        }

        public static string GetResourceFolder(VirtualResource virtualResource, bool createFolder = true)
        {
            // Removing the extension leaves the sanitized identifier, so "abc.vresouce" maps to
            // the folder "abc" under baseResourceFolder.
            string baseFileName = Path.GetFileNameWithoutExtension(VirtualResource.GetDefaultManifestFileName(virtualResource));
            string resourceFolder = Path.Combine(virtualResource.baseResourceFolder, baseFileName);
            // With createFolder false, the path is returned without touching the disk.
            if (createFolder && !Directory.Exists(resourceFolder))
            {
                Directory.CreateDirectory(resourceFolder);
            }
            return resourceFolder;
        }

        public static VirtualResource LoadFromFile(VirtualDisplayManager parent, string fileName)
        {
            // Reads with the same ASCII encoding that SaveToFile writes.
            string text = File.ReadAllText(fileName, System.Text.Encoding.ASCII);
            return VirtualResource.Deserialize(parent, text);
        }

        public static string Serialize(VirtualResource resource)
        {
            SerializationContainer cont = new SerializationContainer("VirtualResource");

            // Add general header
            SerializationProperty general = cont.Add("General");
            general.Add("Identifier", resource.Identifier);
            general.Add("Name", resource.Name);
            general.Add("FriendlyName", resource.FriendlyName);
            general.Add("Category", resource.Category);
            general.Add("Offset", resource.Offset);
            general.Add("ThumbnailImageName", resource.ThumbnailImageName);
            general.Add("FileNames", (IEnumerable<string>)resource.FileNames);

            return Serializer.ToString(cont);
        }

        public static VirtualResource Deserialize(VirtualDisplayManager parent, string text)
        {
            SerializationProperty general = Serializer.FromString(text).GetProperty("General");

            // The constructor takes the folder from parent and a temporary identifier, which the
            // next line replaces.
            VirtualResource cfg = new VirtualResource(parent);
            cfg.Identifier = general.GetAttribute<string>("Identifier");
            cfg.Name = general.GetAttribute<string>("Name");
            cfg.FriendlyName = general.GetAttribute<string>("FriendlyName");
            cfg.Category = general.GetAttribute<string>("Category");
            cfg.Offset = general.GetAttribute<GplTransform>("Offset");
            cfg.ThumbnailImageName = general.GetAttribute<string>("ThumbnailImageName");
            cfg.FileNames = general.GetAttributeList<string>("FileNames");

            return cfg;
        }
    }
}
