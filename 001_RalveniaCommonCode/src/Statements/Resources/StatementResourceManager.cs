/*
 * Keeps the custom statement resources of a working folder in step across three places: an
 * in-memory list, the statement registry and one file per resource. At construction it reads every
 * .gplresource file in the folder and registers each one that parses. AddResource and
 * RemoveResource then update the list, the registry and the file named after the resource
 * identifier together. The list is guarded by a lock, while registry and file calls run outside
 * it.
 */
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace Ralvenia.Common.Code.Statements.Resources
{
    public class StatementResourceManager : PropertyNotifierBase, IStatementResourceManager
    {
        /// <summary>
        /// Files are named "&lt;Identifier&gt;.gplresource". The loader's search pattern and the
        /// save and delete paths all rely on this naming.
        /// </summary>
        private const string DefaultFileExtension = ".gplresource";

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly string workingFolder;

        private readonly object lockObject;
        private readonly List<StatementResource> statementResources;
        public StatementResource[] StatementResources
        {
            get
            {
                lock (lockObject)
                {
                    return statementResources.ToArray();
                }
            }
        }

        public StatementResourceManager(
            ILanguageService languageService,
            ILogService logService,
            IStatementRegistry statementRegistry,
            string workingFolder)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            this.workingFolder = FormatWorkdingFolder(workingFolder);

            lockObject = new object();
            statementResources = new List<StatementResource>();

            // This runs inside the constructor, so the registry must already be usable when the
            // manager is created.
            LoadCustomResources();
        }

        private void LoadCustomResources()
        {
            if (!Directory.Exists(workingFolder))
            {
                return;
            }
            // Only files directly in the folder are matched, because Directory.GetFiles does not
            // search subfolders with this overload.
            var resourceFiles = Directory.GetFiles(workingFolder, "*" + DefaultFileExtension);
            foreach (var file in resourceFiles)
            {
                // A file that fails to read or parse gives null and is skipped after being logged,
                // so one bad file does not stop the rest from loading.
                var resource = LoadResource(file);
                if (resource != null)
                {
                    lock (lockObject)
                    {
                        statementResources.Add(resource);
                    }
                    statementRegistry.RegisterResource(resource);
                }
            }
        }

        /// <summary>
        /// The resource is appended to the list without a duplicate check. Any registered resource
        /// with the same Identifier is unregistered first, so the registry holds only the new one.
        /// The resource is then written to its file.
        /// </summary>
        public void AddResource(StatementResource statementResource)
        {
            lock (lockObject)
            {
                statementResources.Add(statementResource);
            }

            var testResource = statementRegistry.GetResource(statementResource.Identifier);
            if (testResource != null)
            {
                statementRegistry.UnregisterResource(testResource);
            }

            statementRegistry.RegisterResource(statementResource);

            SaveResource(statementResource);
        }

        /// <summary>
        /// Creates the folder if needed and writes the serialized resource to
        /// "&lt;Identifier&gt;.gplresource". Call it again after changing a resource so the file
        /// stays current.
        /// </summary>
        public void SaveResource(StatementResource statementResource)
        {
            if (!Directory.Exists(workingFolder))
            {
                Directory.CreateDirectory(workingFolder);
            }
            var file = Path.Combine(workingFolder, statementResource.Identifier.ToString() + DefaultFileExtension);
            
            var text = StatementResource.Serialize(statementResource);
            FileUtils.WriteAllText(file, text);
        }

        /// <summary>
        /// Mirrors AddResource: it removes the resource from the list, unregisters whatever the
        /// registry holds under the same Identifier, then deletes the file.
        /// </summary>
        public void RemoveResource(StatementResource statementResource)
        {
            lock (lockObject)
            {
                statementResources.Remove(statementResource);
            }

            var testResource = statementRegistry.GetResource(statementResource.Identifier);
            if (testResource != null)
            {
                statementRegistry.UnregisterResource(testResource);
            }

            DeleteResourceFile(statementResource);
        }

        /// <summary>
        /// Any exception from reading or deserializing is logged and turned into a null return.
        /// </summary>
        private StatementResource LoadResource(string file)
        {
            StatementResource resource = null;
            try
            {
                var text = File.ReadAllText(file);

                resource = StatementResource.Deserialize(languageService, logService, text);
            }
            catch (Exception ce)
            {
                LogException(ce);
            }
            return resource;
        }

        /// <summary>
        /// Does nothing when the folder does not exist, since no resource file can be there.
        /// </summary>
        private void DeleteResourceFile(StatementResource statementResource)
        {
            if (!Directory.Exists(workingFolder))
            {
                return;
            }
            var file = Path.Combine(workingFolder, statementResource.Identifier.ToString() + DefaultFileExtension);
            FileUtils.DeleteFile(file);
        }

        /// <summary>
        /// Appends the platform directory separator when it is missing, so "data" becomes "data/"
        /// where the separator is "/".
        /// </summary>
        private string FormatWorkdingFolder(string folder)
        {
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder += Path.DirectorySeparatorChar;
            }
            return folder;
        }
    }
}
