using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Custom
{
    /// <summary>
    /// Keeps the custom definitions in memory, in the statement registry, and as one file per
    /// definition in the working folder, named by identifier.
    /// </summary>
    public class CustomStatementDefinitionManager : PropertyNotifierBase, ICustomStatementDefinitionManager
    {
        private const string DefaultFileExtension = ".custom";

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IStatementRegistry statementRegistry;
        private readonly string workingFolder;
        private readonly object lockObject;
        private readonly List<CustomStatementDefinition> customStatementDefinitions;

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while definitions
        /// change.
        /// </summary>
        public CustomStatementDefinition[] Definitions
        {
            get
            {
                lock (lockObject)
                {
                    return customStatementDefinitions.ToArray();
                }
            }
        }

        public CustomStatementDefinitionManager(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, string workingFolder) : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.statementRegistry = statementRegistry;
            // The folder always ends with a directory separator after this call.
            this.workingFolder = FormatWorkdingFolder(workingFolder);
            lockObject = new object();
            customStatementDefinitions = new List<CustomStatementDefinition>();

            // Definitions are loaded and registered while the manager is being constructed, so the
            // registry must be ready before that.
            LoadCustomStatementDefinitions();
        }

        private void LoadCustomStatementDefinitions()
        {
            // A missing folder means nothing is loaded and it is not created;
            // SaveCustomStatementDefinition creates it on first save.
            if (!Directory.Exists(workingFolder))
            {
                return;
            }

            // Find all definition files
            string[] files = Directory.GetFiles(workingFolder, "*" + DefaultFileExtension);
            foreach (string file in files)
            {
                CustomStatementDefinition customSkillDefinition = LoadCustomStatementDefinition(file);
                // A file that fails to read or deserialize is logged and skipped, so one bad file
                // does not stop the rest loading.
                if (customSkillDefinition != null)
                {
                    // Add this definition to our collection
                    lock (lockObject)
                    {
                        customStatementDefinitions.Add(customSkillDefinition);
                    }

                    // Create a new instance of the skill definition
                    CustomStatement statementDefinition = new CustomStatement(languageService, customSkillDefinition);

                    // Create a new instance of the skill generator
                    CustomStatementGenerator generator = new CustomStatementGenerator(languageService, customSkillDefinition);

                    // Register the skill
                    statementRegistry.RegisterStatement(statementDefinition, generator);
                }
            }
        }

        /// <summary>
        /// Adds or replaces: an already registered identifier is unregistered and registered again,
        /// and its definition replaced in the collection, otherwise it is added to the collection.
        /// The file is written last.
        /// </summary>
        public void AddCustomStatementDefinition(CustomStatementDefinition customStatementDefinition)
        {
            // See if a statement is already defined
            StatementDefinitionBase definition = statementRegistry.Statements.FirstOrDefault(s => s.Identifier == customStatementDefinition.Identifier);
            if (definition != null)
            {
                // Existing, so remove it
                statementRegistry.UnregisterStatement(definition);
                customStatementDefinitions[customStatementDefinitions.FindIndex(d => d.Identifier == customStatementDefinition.Identifier)] = customStatementDefinition;
            }
            else
            {
                // Add this definition to our collection
                customStatementDefinitions.Add(customStatementDefinition);
            }

            // Create a new instance of the skill definition
            CustomStatement statementDefinition = new CustomStatement(languageService, customStatementDefinition);

            // Create a new instance of the skill generator
            CustomStatementGenerator generator = new CustomStatementGenerator(languageService, customStatementDefinition);

            // Register the skill
            statementRegistry.RegisterStatement(statementDefinition, generator);

            // Save it
            SaveCustomStatementDefinition(customStatementDefinition);
        }

        /// <summary>
        /// Writes the definition to identifier + ".custom", overwriting an earlier save of the same
        /// identifier.
        /// </summary>
        public void SaveCustomStatementDefinition(CustomStatementDefinition customStatementDefinition)
        {
            if (!Directory.Exists(workingFolder))
            {
                Directory.CreateDirectory(workingFolder);
            }

            string file = Path.Combine(workingFolder, customStatementDefinition.Identifier.ToString() + DefaultFileExtension);

            // Serialize the definition and write it to the file
            string buffer = CustomStatementDefinition.Serialize(customStatementDefinition);
            FileUtils.WriteAllText(file, buffer);
        }

        /// <summary>
        /// Removes the definition from memory, from the registry when registered, and deletes its
        /// file.
        /// </summary>
        public void RemoveCustomStatementDefinition(CustomStatementDefinition customStatementDefinition)
        {
            // Lock the definitions collection so that we remove this behind the scenes
            lock (lockObject)
            {
                customStatementDefinitions.Remove(customStatementDefinition);
            }

            // See if a statement is already defined
            StatementDefinitionBase definition = statementRegistry.Statements.FirstOrDefault(s => s.Identifier == customStatementDefinition.Identifier);
            if (definition != null)
            {
                // Existing, so remove it
                statementRegistry.UnregisterStatement(definition);
            }

            // Delete it
            DeleteCustomStatementDefinition(customStatementDefinition);
        }

        /// <summary>
        /// Returns null on any read or parse error after logging it; callers must check for null.
        /// </summary>
        private CustomStatementDefinition LoadCustomStatementDefinition(string file)
        {
            CustomStatementDefinition definition = null;
            try
            {
                // Read the file and deserialize the data
                string buffer = File.ReadAllText(file);
                definition = CustomStatementDefinition.Deserialize(languageService, logService, buffer);
            }
            catch (Exception ex)
            {
                LogException(ex);
                // Fall through and return null
            }

            return definition;
        }

        private void DeleteCustomStatementDefinition(CustomStatementDefinition customStatementDefinition)
        {
            if (!Directory.Exists(workingFolder))
            {
                // No folder, so there are no files
                return;
            }

            FileUtils.DeleteFile(Path.Combine(workingFolder, customStatementDefinition.Identifier.ToString() + DefaultFileExtension));
        }

        /// <summary>
        /// Appends a separator only when missing, so "C:\defs" and "C:\defs\" give the same folder.
        /// </summary>
        private string FormatWorkdingFolder(string folder)
        {
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folder = folder + Path.DirectorySeparatorChar;
            }
            return folder;
        }
    }
}
