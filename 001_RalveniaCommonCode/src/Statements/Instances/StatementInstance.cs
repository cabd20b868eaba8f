/*
 * Holds one placed statement: the statement identifier, display name and version copied from a
 * definition, a generated unique Identifier, a disabled flag, and lists of input and output
 * argument instances. A change inside any argument is raised again as an InputArguments or
 * OutputArguments change, so observers of the statement see edits made inside its arguments. Typed
 * get and set go through FindInputArgument with type checks. Save and Load write and read a flat
 * serialization container whose property names carry a caller-given prefix, so several statements
 * can share one container. Every path that adds an argument subscribes its change handler, and
 * removal unsubscribes it.
 */
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Instances
{
    public class StatementInstance : PropertyNotifierBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;

        /// <summary>
        /// These lists stay private, and the public InputArguments and OutputArguments return array
        /// copies. Callers must therefore use the Add and Remove methods to change membership,
        /// which also keeps the change handlers attached.
        /// </summary>
        private readonly List<InputArgumentInstance> inputArguments;
        private readonly List<OutputArgumentInstance> outputArguments;
        private readonly LinkingInformation linkingInformation;
        private bool disabled;

        public string StatementIdentifier { get; private set; }

        public string StatementDisplayName { get; private set; }

        public int Version { get; set; }

        /// <summary>
        /// Set to a new GUID string at construction. Load replaces it with the saved value only
        /// when an Identifier property was written, so a statement saved without identifiers gets a
        /// fresh one.
        /// </summary>
        public string Identifier { get; private set; }

        public bool Disabled
        {
            get => disabled;
            set => UpdateValue(value, ref disabled);
        }

        /// <summary>
        /// Each read builds a new array, so callers get a snapshot and repeated reads allocate each
        /// time.
        /// </summary>
        public InputArgumentInstance[] InputArguments => inputArguments.ToArray();

        public OutputArgumentInstance[] OutputArguments => outputArguments.ToArray();

        /// <summary>
        /// Collects the referenced objects of input arguments marked as references. A reference for
        /// which GetReference returns null is skipped, so the result can be shorter than the number
        /// of reference arguments.
        /// </summary>
        public LinkableType[] LinkableReferences
        {
            get
            {
                var references = new List<LinkableType>();
                foreach (var ia in InputArguments)
                {
                    if (ia.IsReference)
                    {
                        var reference = ia.GetReference<LinkableType>();
                        if (reference != null)
                        {
                            references.Add(reference);
                        }
                    }
                }
                return references.ToArray();
            }
        }
        public LinkingInformation LinkingInformation => linkingInformation;

        /// <summary>
        /// Used only by Load, which fills the statement fields and both argument lists from the
        /// container afterwards.
        /// </summary>
        private StatementInstance(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            inputArguments = new List<InputArgumentInstance>();
            outputArguments = new List<OutputArgumentInstance>();
            Identifier = Guid.NewGuid().ToString();
            linkingInformation = new LinkingInformation();
        }

        /// <summary>
        /// Copies version, identifier and display name from the definition. It then creates one
        /// argument instance per defined input and output, in definition order, and that order is
        /// what Save numbers as Input0, Input1 and so on.
        /// </summary>
        public StatementInstance(ILanguageService languageService, ILogService logService, StatementDefinitionBase statement) : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            inputArguments = new List<InputArgumentInstance>();
            outputArguments = new List<OutputArgumentInstance>();
            Identifier = Guid.NewGuid().ToString();
            linkingInformation = new LinkingInformation();

            Version = statement.Version;
            StatementIdentifier = statement.Identifier;
            StatementDisplayName = statement.DisplayName;

            foreach (var input in statement.InputArguments)
            {
                AddInputArgument(input);
            }

            foreach (var output in statement.OutputArguments)
            {
                var outputArgument = new OutputArgumentInstance(languageService, logService, output);
                outputArgument.PropertyChanged += OutputArgument_PropertyChanged;
                outputArguments.Add(outputArgument);
            }
        }

        /// <summary>
        /// A change inside any input argument is reported as a change of the whole InputArguments
        /// property, without saying which argument changed.
        /// </summary>
        private void InputArgument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("InputArguments");
        }

        private void OutputArgument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("OutputArguments");
        }

        /// <summary>
        /// Throws ArgumentException when no argument has this identifier. An
        /// OutputArgumentReference skips the type check, so it can be assigned whatever the
        /// argument's declared type. Other values are checked against T only when the argument's
        /// type is defined, so an undefined argument accepts any type.
        /// </summary>
        public void SetInputArgument<T>(string identifier, T value)
        {
            var ia = FindInputArgument(identifier);
            if (ia == null)
            {
                throw new ArgumentException("Input argument does not exist");
            }

            if (!(value is OutputArgumentReference))
            {
                if (ia.IsDefined)
                {
                    if (!ia.IsOfType<T>())
                    {
                        throw new ArgumentException("Input argument is not correct type");
                    }
                }
            }
            ia.SetValue(value);
        }

        /// <summary>
        /// Unlike SetInputArgument, this type check always applies, with no exception for
        /// references or undefined arguments.
        /// </summary>
        public T GetInputArgument<T>(string identifier)
        {
            var ia = FindInputArgument(identifier);
            if (ia == null)
            {
                throw new ArgumentException("Input argument does not exist");
            }
            if (!ia.IsOfType<T>())
            {
                throw new ArgumentException("Input argument is not correct type");
            }
            return ia.GetValue<T>();
        }

        /// <summary>
        /// Returns the first argument with a matching identifier, or null when none matches. The
        /// typed accessors turn that null into an ArgumentException.
        /// </summary>
        public InputArgumentInstance FindInputArgument(string identifier)
        {
            return inputArguments.FirstOrDefault(ia => ia.InputIdentifier == identifier);
        }

        public OutputArgumentInstance FindOutputArgument(string identifier)
        {
            return outputArguments.FirstOrDefault(oa => oa.OutputIdentifier == identifier);
        }

        /// <summary>
        /// The reference combines the output's identifier, the output instance's own Identifier and
        /// this statement's Identifier, so it names both the output and the statement that owns it.
        /// </summary>
        public OutputArgumentReference CreateOutputArgumentReference(string identifier)
        {
            var oi = FindOutputArgument(identifier);
            return new OutputArgumentReference(oi.OutputIdentifier, oi.Identifier, Identifier);
        }

        public void AddInputArgument(InputArgumentDefinition input)
        {
            var inputArgument = new InputArgumentInstance(languageService, logService, input);
            inputArgument.PropertyChanged += InputArgument_PropertyChanged;
            inputArguments.Add(inputArgument);
        }

        /// <summary>
        /// Unsubscribes before removing, so the statement stops re-raising changes from the removed
        /// argument.
        /// </summary>
        public void RemoveInputArgument(InputArgumentInstance inputArgument)
        {
            inputArgument.PropertyChanged -= InputArgument_PropertyChanged;
            inputArguments.Remove(inputArgument);
        }

        public void AddOutputArgument(OutputArgumentDefinition output)
        {
            var outputArgument = new OutputArgumentInstance(languageService, logService, output);
            outputArgument.PropertyChanged += OutputArgument_PropertyChanged;
            outputArguments.Add(outputArgument);
        }

        public void RemoveOutputArgument(OutputArgumentInstance outputArgument)
        {
            outputArgument.PropertyChanged -= OutputArgument_PropertyChanged;
            outputArguments.Remove(outputArgument);
        }

        /// <summary>
        /// Wraps the statement in a container named StatementInstance with an empty prefix, which
        /// is the header that Load checks for.
        /// </summary>
        public string Save(bool saveIdentifier = true)
        {
            var container = new SerializationContainer("StatementInstance");
            Save(container, "", saveIdentifier);
            return Serializer.ToString(container);
        }

        /// <summary>
        /// Writes the statement fields first, then an InputCount and one InputN property per input,
        /// then the same for outputs, all under the prefix. With prefix "S1_" and two inputs this
        /// gives S1_InputCount with Value 2, then S1_Input0 and S1_Input1. When saveIdentifier is
        /// false the statement Identifier is left out, so Load keeps a fresh GUID, and the flag is
        /// also passed to each output's Save.
        /// </summary>
        public void Save(SerializationContainer container, string prefix, bool saveIdentifier = true)
        {
            var statementIdentifierProperty = container.Add(prefix + "StatementIdentifier");
            statementIdentifierProperty.Add("Value", StatementIdentifier);
            statementIdentifierProperty.Add("DisplayName", StatementDisplayName);
            statementIdentifierProperty.Add("Version", Version);
            statementIdentifierProperty.Add("Disabled", Disabled);

            if (saveIdentifier)
            {
                var identifierProperty = container.Add(prefix + "Identifier");
                identifierProperty.Add("Value", Identifier);
            }

            var inputCountProperty = container.Add(prefix + "InputCount");
            inputCountProperty.Add("Value", inputArguments.Count);
            for (var ii = 0; ii < inputArguments.Count; ii++)
            {
                var ia = inputArguments[ii];
                // This name must be built exactly as in Load, because Load looks each property up
                // by this text.
                var inputName = prefix + "Input" + StringUtils.ToString(ii);
                var inputProperty = container.Add(inputName);
                ia.Save(inputProperty);
            }

            var outputCountProperty = container.Add(prefix + "OutputCount");
            outputCountProperty.Add("Value", outputArguments.Count);
            for (var oi = 0; oi < outputArguments.Count; oi++)
            {
                var oa = outputArguments[oi];
                var outputName = prefix + "Output" + StringUtils.ToString(oi);
                var outputProperty = container.Add(outputName);
                oa.Save(outputProperty, saveIdentifier);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the top container is not named StatementInstance.
        /// Otherwise it loads with an empty prefix.
        /// </summary>
        public static StatementInstance Load(ILanguageService languageService, ILogService logService, string text)
        {
            var container = Serializer.FromString(text);
            if (container.Name != "StatementInstance")
            {
                throw new InvalidOperationException("Serialization header is not the correct type");
            }
            return Load(languageService, logService, container, "");
        }

        /// <summary>
        /// Reads the fields that Save writes, under the same prefix. When absent, Version defaults
        /// to 1, Disabled to false and DisplayName to an empty string, and a missing Identifier
        /// property keeps the GUID made by the private constructor. Loaded arguments are already
        /// instances, so they go straight into the lists rather than through AddInputArgument, and
        /// each one gets its change handler here.
        /// </summary>
        public static StatementInstance Load(ILanguageService languageService, ILogService logService, SerializationContainer container, string prefix)
        {
            var statementInstance = new StatementInstance(languageService, logService);
            var statementIdentifierProperty = container.GetProperty(prefix + "StatementIdentifier");
            statementInstance.StatementIdentifier = statementIdentifierProperty.GetAttribute<string>("Value");
            statementInstance.Version = statementIdentifierProperty.GetAttribute("Version", 1);
            statementInstance.Disabled = statementIdentifierProperty.GetAttribute("Disabled", false);
            statementInstance.StatementDisplayName = statementIdentifierProperty.GetAttribute("DisplayName", string.Empty);
            var identifierProperty = container.GetProperty(prefix + "Identifier");
            if (identifierProperty != null)
            {
                statementInstance.Identifier = identifierProperty.GetAttribute<string>("Value");
            }

            var inputCountProperty = container.GetProperty(prefix + "InputCount");
            // The stored count drives the loop, so every property from Input0 to Input(count-1)
            // must exist. A count of 0 gives a statement with no inputs.
            var inputCount = inputCountProperty.GetAttribute<int>("Value");
            for (var ii = 0; ii < inputCount; ii++)
            {
                var inputName = prefix + "Input" + StringUtils.ToString(ii);
                var inputProperty = container.GetProperty(inputName);
                var input = InputArgumentInstance.Load(languageService, logService, inputProperty);

                input.PropertyChanged += statementInstance.InputArgument_PropertyChanged;

                statementInstance.inputArguments.Add(input);
            }

            var outputCountProperty = container.GetProperty(prefix + "OutputCount");
            var outputCount = outputCountProperty.GetAttribute<int>("Value");
            for (var oi = 0; oi < outputCount; oi++)
            {
                var outputName = prefix + "Output" + StringUtils.ToString(oi);
                var outputProperty = container.GetProperty(outputName);
                var output = OutputArgumentInstance.Load(languageService, logService, outputProperty);
                output.PropertyChanged += statementInstance.OutputArgument_PropertyChanged;
                statementInstance.outputArguments.Add(output);
            }
            return statementInstance;
        }
    }
}
