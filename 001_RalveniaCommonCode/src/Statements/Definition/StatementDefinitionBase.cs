using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Definition
{
    /// <summary>
    /// Describes one kind of statement: its identifier, translated texts, category, version, the
    /// indentation it adds in a state's listing and its input and output arguments. Subclasses add
    /// their arguments in the constructor and override the display and resource hooks.
    /// </summary>
    public abstract class StatementDefinitionBase
    {
        #region Constants
        /// <summary>
        /// Language keys of argument categories shared by the vision statements.
        /// </summary>
        protected const string Category_configuration = "Code_InputArgumentCategory_Configuration";
        protected const string Category_motion = "Code_InputArgumentCategory_Motion";
        protected const string Category_output = "Code_InputArgumentCategory_Output";
        protected const string Category_refinementThresholds = "Code_InputArgumentCategory_RefinementThresholds";
        protected const string Category_visionLinks = "Code_InputArgumentCategory_VisionLinks";
        protected const string Category_visionProperties = "Code_InputArgumentCategory_VisionProperties";
        #endregion

        #region Fields
        private readonly ILanguageService languageService;
        private readonly List<InputArgumentDefinition> inputArguments;
        private readonly List<OutputArgumentDefinition> outputArguments;
        #endregion

        #region Properties
        public string Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string Category { get; protected set; }

        /// <summary>
        /// Stamped on every instance created from this definition; a saved instance of another
        /// version is brought in line by the sequence version manager.
        /// </summary>
        public int Version { get; protected set; }

        /// <summary>
        /// Indent change applied to the statement's own line (e.g. -1 for End).
        /// </summary>
        public int IndentBefore { get; protected set; }

        /// <summary>
        /// Indent change applied from the next line on (e.g. 1 for If).
        /// </summary>
        public int IndentAfter { get; protected set; }

        /// <summary>
        /// Name shown for the statement in the editor's listing.
        /// </summary>
        public virtual string EditorDisplayName => DisplayName;

        public InputArgumentDefinition[] InputArguments => inputArguments.ToArray();
        public OutputArgumentDefinition[] OutputArguments => outputArguments.ToArray();
        #endregion

        #region Constructors
        /// <summary>
        /// The display name and description are language keys; text that is not a key is shown as
        /// given.
        /// </summary>
        protected StatementDefinitionBase(ILanguageService languageService, string identifier, string displayName, string description)
        {
            this.languageService = languageService;
            inputArguments = new List<InputArgumentDefinition>();
            outputArguments = new List<OutputArgumentDefinition>();

            Identifier = identifier;
            DisplayName = Translate(displayName);
            Description = Translate(description);
            Version = 1;
        }
        #endregion

        #region Arguments
        /// <summary>
        /// Adds an input of type T; the display name and category are language keys.
        /// </summary>
        protected InputArgumentDefinition AddInputArgument<T>(string identifier, string displayName, string category, bool isRequired = true, IInputArgumentConstraint constraint = null)
        {
            var text = Translate(displayName);
            var definition = new InputArgumentDefinition(identifier, text, text, Translate(category), typeof(T), null, isRequired);
            definition.Constraint = constraint;
            AddInputArgument(definition);
            return definition;
        }

        /// <summary>
        /// Adds an input of type T under the configuration category.
        /// </summary>
        protected InputArgumentDefinition AddInputArgument<T>(string identifier, string displayName, bool isRequired)
        {
            return AddInputArgument<T>(identifier, displayName, "Code_InputArgumentCategory_Configuration", isRequired);
        }

        protected void AddInputArgument(InputArgumentDefinition definition)
        {
            inputArguments.Add(definition);
        }

        /// <summary>
        /// Adds an output of type T; the display name is a language key.
        /// </summary>
        protected OutputArgumentDefinition AddOutputArgument<T>(string identifier, string displayName)
        {
            var text = Translate(displayName);
            var definition = new OutputArgumentDefinition(identifier, text, text, typeof(T));
            AddOutputArgument(definition);
            return definition;
        }

        protected void AddOutputArgument(OutputArgumentDefinition definition)
        {
            outputArguments.Add(definition);
        }

        public InputArgumentDefinition FindInputArgument(string identifier)
        {
            return inputArguments.FirstOrDefault(a => a.Identifier == identifier);
        }

        public OutputArgumentDefinition FindOutputArgument(string identifier)
        {
            return outputArguments.FirstOrDefault(a => a.Identifier == identifier);
        }
        #endregion

        #region Overridable Behaviour
        /// <summary>
        /// Summary text shown next to the statement; by default the display texts of the visible
        /// inputs, joined by commas.
        /// </summary>
        public virtual string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var texts = inputArguments
                .Where(a => instance.FindInputArgument(a.Identifier) != null && IsInputArgumentVisible(a.Identifier, instance))
                .Select(a => FormatArgumentText(statementRegistry, state, instance, a.Identifier));
            return string.Join(", ", texts);
        }

        /// <summary>
        /// Whether the editor shows the input for this instance; all inputs are shown by default.
        /// </summary>
        public virtual bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            return true;
        }

        /// <summary>
        /// Identifiers of the statement resources the generated code needs; none by default.
        /// </summary>
        public virtual Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[0];
        }

        /// <summary>
        /// Checks that resources this statement depends on are among the sequence's resources;
        /// nothing is required by default.
        /// </summary>
        public virtual bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
        {
            missingResourceMessage = null;
            return true;
        }

        /// <summary>
        /// Whether a stored default may be applied to the input of this instance.
        /// </summary>
        public virtual bool CanSetDefault(InputArgumentDefinition definition, StatementInstance instance)
        {
            return true;
        }

        /// <summary>
        /// Called after an instance of another version had its arguments aligned with this
        /// definition, so a statement can carry values over; nothing more by default.
        /// </summary>
        public virtual void UpdateVersion(StatementInstance instance)
        {
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Display text of one input value: the referenced output, the linked item's name, the
        /// translated enum member or the invariant text of the value.
        /// </summary>
        protected string FormatArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance, string argumentIdentifier)
        {
            var argument = instance.FindInputArgument(argumentIdentifier);
            if (argument == null)
            {
                return string.Empty;
            }

            if (argument.IsOutputLink)
            {
                return OutputArgumentReference.GetDisplayText(languageService, statementRegistry, state, argument.GetValue<OutputArgumentReference>());
            }

            if (argument.IsReference)
            {
                return argument.GetValue<LinkableType>()?.Name ?? string.Empty;
            }

            var value = argument.GetValue<object>();
            if (value is Enum enumValue)
            {
                return Translate(enumValue);
            }

            if (value is Array array)
            {
                return string.Join(", ", array.Cast<object>().Select(FormatValue));
            }

            return FormatValue(value);
        }

        protected string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }

        protected string Translate(Enum value)
        {
            return languageService.GetLanguageText(value);
        }

        protected string Translate<T>(T value) where T : Enum
        {
            return languageService.GetLanguageText(value);
        }

        private static string FormatValue(object value)
        {
            return StringUtils.ToString(value);
        }
        #endregion
    }
}
