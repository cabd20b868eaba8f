/*
 * Holds the metadata, segment code, resource GUIDs and ordered input and output definitions of a
 * custom statement, and turns it to and from text through a SerializationContainer. The input and
 * output lists are changed and read under lockObject, and every collection getter returns a copy.
 * OnSave writes each collection as a count followed by indexed keys, and OnLoad reads them back by
 * appending to the lists, so it expects a freshly constructed instance, as Deserialize provides.
 * Setting VersionNumber to a different value stamps UpdateDate with the current time.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Code.Statements.Custom.Definition
{
    public class CustomStatementDefinition : PropertyNotifierBase
    {
        public const string DefaultFileExtension = ".statement";

        /// <summary>
        /// Held whenever the input and output lists are changed or copied. Clear also holds it
        /// while resetting.
        /// </summary>
        private object lockObject;
        private readonly List<CustomStatementInputDefinition> inputDefinitions;
        private readonly List<CustomStatementOutputDefinition> outputDefinitions;

        #region Properties

        private string identifier;
        public string Identifier
        {
            get => identifier;
            set => UpdateValue(value, ref identifier);
        }

        private string name;
        public string Name
        {
            get => name;
            set => UpdateValue(value, ref name);
        }

        private string author;
        public string Author
        {
            get => author;
            set => UpdateValue(value, ref author);
        }

        private string description;
        public string Description
        {
            get => description;
            set => UpdateValue(value, ref description);
        }

        private List<string> segmentCode;
        public string[] SegmentCode
        {
            // Each read returns a new array, so editing the returned array does not change the
            // definition. To change the segments, assign a whole array.
            get => segmentCode.ToArray();
            set => UpdateList(value, segmentCode);
        }

        private List<Guid> resources;
        public Guid[] Resources
        {
            get => resources.ToArray();
            set => UpdateList(value, resources);
        }

        private int versionNumber;
        public int VersionNumber
        {
            get => versionNumber;
            set
            {
                // UpdateDate is refreshed only when UpdateValue returns true. During OnLoad the
                // loaded UpdateDate is set afterwards and replaces this stamp.
                if (UpdateValue(value, ref versionNumber))
                {
                    UpdateDate = DateTime.Now;
                }
            }
        }

        private DateTime updateDate;
        public DateTime UpdateDate
        {
            get => updateDate;
            set => UpdateValue(value, ref updateDate);
        }

        private string category;
        public string Category
        {
            get => category;
            set => UpdateValue(value, ref category);
        }

        public CustomStatementInputDefinition[] Inputs
        {
            get
            {
                // Returns a snapshot taken under the lock. Adds or removes made later do not
                // appear in an array already returned.
                lock (lockObject)
                {
                    return inputDefinitions.ToArray();
                }
            }
        }

        public CustomStatementOutputDefinition[] Outputs
        {
            get
            {
                lock (lockObject)
                {
                    return outputDefinitions.ToArray();
                }
            }
        }

        #endregion

        #region Constructors
        
        public CustomStatementDefinition(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService)
        {
            // A new definition gets a unique GUID identifier, which OnLoad later replaces with the
            // stored one.
            identifier = Guid.NewGuid().ToString();
            lockObject = new object();
            inputDefinitions = new List<CustomStatementInputDefinition>();
            outputDefinitions = new List<CustomStatementOutputDefinition>();
            segmentCode = new List<string>();
            resources = new List<Guid>();
            // Starts at 1, the same default OnLoad uses when no VersionNumber is stored.
            versionNumber = 1;
            updateDate = DateTime.Now;
            // The default category is translated text, so it depends on the current language.
            // OnLoad replaces it with the stored category, or with an empty string if none is
            // stored.
            category = Translate("Code_StatementCategory_Custom");
        }

        #endregion

        public void AddInput(CustomStatementInputDefinition input)
        {
            lock (lockObject)
            {
                inputDefinitions.Add(input);
            }
            // The notification is raised after the lock is released, so handlers run without
            // holding it.
            OnPropertyChanged(nameof(Inputs));
        }

        public void AddInput(string name, string description, CustomInputArgumentType type, string tokenName, bool required = true)
        {
            // The parameterless constructor first sets a GUID identifier, and this initializer
            // then replaces it with the name minus spaces. For example, "Target Point" becomes
            // "TargetPoint". A null name throws NullReferenceException.
            var input = new CustomStatementInputDefinition
            {
                Name = name,
                Identifier = name.Replace(" ", ""),
                Description = description,
                ArgumentType = type,
                VariableTokenName = tokenName,
                IsRequired = required
            };
            AddInput(input);
        }

        public void RemoveInput(CustomStatementInputDefinition input)
        {
            lock (lockObject)
            {
                // Removing an input that is not in the list changes nothing, but the notification
                // is still raised.
                inputDefinitions.Remove(input);
            }
            OnPropertyChanged(nameof(Inputs));
        }

        public void MoveInput(int index, CustomStatementInputDefinition input)
        {
            lock (lockObject)
            {
                // The index refers to the list after removal. For example, [A,B,C] with
                // MoveInput(2, A) becomes [B,C] and then [B,C,A]. An input not yet in the list is
                // simply inserted. An index larger than the remaining count throws
                // ArgumentOutOfRangeException.
                inputDefinitions.Remove(input);
                inputDefinitions.Insert(index, input);
            }
            OnPropertyChanged(nameof(Inputs));
        }

        public void AddOutput(CustomStatementOutputDefinition output)
        {
            lock (lockObject)
            {
                outputDefinitions.Add(output);
            }
            OnPropertyChanged(nameof(Outputs));
        }

        public void RemoveOutput(CustomStatementOutputDefinition output)
        {
            lock (lockObject)
            {
                outputDefinitions.Remove(output);
            }
            OnPropertyChanged(nameof(Outputs));
        }

        public void MoveOutput(int index, CustomStatementOutputDefinition output)
        {
            lock (lockObject)
            {
                // Same remove-then-insert rule as MoveInput, applied to the output list.
                outputDefinitions.Remove(output);
                outputDefinitions.Insert(index, output);
            }
            OnPropertyChanged(nameof(Outputs));
        }

        /// <summary>
        /// Resets Identifier, Name, Description, SegmentCode and both lists. Author, Category,
        /// Resources, VersionNumber and UpdateDate keep their values. No Inputs or Outputs
        /// notification is raised here.
        /// </summary>
        public void Clear()
        {
            lock (lockObject)
            {
                Identifier = string.Empty;
                Name = string.Empty;
                Description = string.Empty;
                SegmentCode = new string[0];
                inputDefinitions.Clear();
                outputDefinitions.Clear();
            }
        }

        #region Serialization

        public void OnSave(SerializationContainer container)
        {
            var identifierProperty = container.Add("Identifier");
            identifierProperty.Add("Value", Identifier);
            // VersionNumber is stored inside the Identifier section rather than in a section of
            // its own, and OnLoad reads it from there.
            identifierProperty.Add("VersionNumber", VersionNumber);

            var updateDateProperty = container.Add("UpdateDate");
            updateDateProperty.Add("Value", UpdateDate);

            var categoryProperty = container.Add("Category");
            categoryProperty.Add("Value", Category);

            var nameProperty = container.Add("Name");
            nameProperty.Add("Value", Name);

            var authorProperty = container.Add("Author");
            authorProperty.Add("Value", Author);
                        
            var descriptionProperty = container.Add("Description");
            descriptionProperty.Add("Value", Description);

            var segmentsProperty = container.Add("Segments");
            // The count is written before the entries because OnLoad reads exactly this many
            // indexed keys.
            segmentsProperty.Add("SegmentCount", segmentCode.Count);

            for (var i = 0; i < segmentCode.Count; i++)
            {
                // Each key is the prefix followed by StringUtils.ToString(i). OnLoad builds its
                // keys the same way, so the two must stay in step.
                var key = $"Segment{StringUtils.ToString(i)}";
                segmentsProperty.Add(key, segmentCode[i]);
            }

            var resourcesProperty = container.Add("Resources");
            resourcesProperty.Add("ResourceCount", resources.Count);

            for (var i = 0; i < resources.Count; i++)
            {
                var key = $"Resource{StringUtils.ToString(i)}";
                // GUIDs are stored as strings and parsed back with Guid.TryParse in OnLoad.
                resourcesProperty.Add(key, resources[i].ToString());
            }

            var inputDefinitionsProperty = container.Add("InputDefinitions");
            inputDefinitionsProperty.Add("InputCount", inputDefinitions.Count);

            for (var i = 0; i < inputDefinitions.Count; i++)
            {
                var key = $"Input{StringUtils.ToString(i)}";
                // Every input writes its fields into the one shared InputDefinitions section, each
                // under its own indexed key prefix.
                inputDefinitions[i].OnSave(inputDefinitionsProperty, key);
            }

            var outputDefinitionsProperty = container.Add("OutputDefinitions");
            outputDefinitionsProperty.Add("OutputCount", outputDefinitions.Count);

            for (var i = 0; i < outputDefinitions.Count; i++)
            {
                var key = $"Output{StringUtils.ToString(i)}";
                outputDefinitions[i].OnSave(outputDefinitionsProperty, key);
            }
        }

        public void OnLoad(SerializationContainer container)
        {
            // The loaded values go through the property setters, so each one raises its change
            // notification.
            var identifierProperty = container.GetProperty("Identifier");
            Identifier = identifierProperty.GetAttribute<string>("Value");
            // Defaults to 1 when VersionNumber is absent. Setting it may stamp UpdateDate with the
            // current time, which the next line then overwrites.
            VersionNumber = identifierProperty.GetAttribute<int>("VersionNumber", 1);

            var updateDateProperty = container.GetProperty("UpdateDate");
            // Only UpdateDate and Category are checked for absence. The Name, Author, Description,
            // Segments, Resources and definition sections are used directly.
            UpdateDate = updateDateProperty != null ? updateDateProperty.GetAttribute<DateTime>("Value") : DateTime.Now;

            var categoryProperty = container.GetProperty("Category");
            Category = categoryProperty != null ? categoryProperty.GetAttribute<string>("Value") : string.Empty;

            var nameProperty = container.GetProperty("Name");
            Name = nameProperty.GetAttribute<string>("Value");
                        
            var authorProperty = container.GetProperty("Author");
            Author = authorProperty.GetAttribute<string>("Value");

            var descriptionProperty = container.GetProperty("Description");
            Description = descriptionProperty.GetAttribute<string>("Value");

            var segmentsProperty = container.GetProperty("Segments");
            var segmentCount = segmentsProperty.GetAttribute<int>("SegmentCount");

            for (var i = 0; i < segmentCount; i++)
            {
                var key = $"Segment{StringUtils.ToString(i)}";
                var segment = segmentsProperty.GetAttribute<string>(key);
                // Segments are appended to the existing list rather than replacing it, so loading
                // into a definition that already has segments keeps the old ones in front.
                segmentCode.Add(segment);
            }

            var resourcesProperty = container.GetProperty("Resources");
            var resourceCount = resourcesProperty.GetAttribute<int>("ResourceCount");
            
            for (var i = 0; i < resourceCount; i++)
            {
                var key = $"Resource{StringUtils.ToString(i)}";
                var text = resourcesProperty.GetAttribute<string>(key);

                // An entry that does not parse as a GUID is skipped, so Resources can end up
                // shorter than ResourceCount.
                if(Guid.TryParse(text, out var value))
                {
                    resources.Add(value);
                }
            }

            var inputDefinitionsProperty = container.GetProperty("InputDefinitions");
            var inputCount = inputDefinitionsProperty.GetAttribute<int>("InputCount");

            for (var i = 0; i < inputCount; i++)
            {
                var key = $"Input{StringUtils.ToString(i)}";
                // Each new input starts with a GUID identifier, which its OnLoad replaces with the
                // stored one.
                var input = new CustomStatementInputDefinition();
                input.OnLoad(inputDefinitionsProperty, key);
                inputDefinitions.Add(input);
            }

            var outputDefinitionsProperty = container.GetProperty("OutputDefinitions");
            var outputCount = outputDefinitionsProperty.GetAttribute<int>("OutputCount");

            for (var i = 0; i < outputCount; i++)
            {
                var key = $"Output{StringUtils.ToString(i)}";
                var output = new CustomStatementOutputDefinition();
                output.OnLoad(outputDefinitionsProperty, key);
                outputDefinitions.Add(output);
            }
        }

        public static string Serialize(CustomStatementDefinition customStatementDefinition)
        {
            // The root container is named after the class, and Serializer turns the whole tree
            // into one string.
            var container = new SerializationContainer(nameof(CustomStatementDefinition));
            customStatementDefinition.OnSave(container);
            return Serializer.ToString(container);
        }

        public static CustomStatementDefinition Deserialize(ILanguageService languageService, ILogService logService, string text)
        {
            var container = Serializer.FromString(text);
            // A fresh instance ensures that OnLoad's appends start from empty lists. Its
            // translated default category is then replaced by the stored or empty category.
            var definition = new CustomStatementDefinition(languageService, logService);
            definition.OnLoad(container);
            return definition;
        }

        #endregion
    }
}
