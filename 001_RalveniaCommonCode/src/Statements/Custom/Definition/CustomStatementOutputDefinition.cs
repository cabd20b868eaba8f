/*
 * Describes one output of a custom statement: its identifier, display texts, scalar type, default
 * variable name, and the token that generated code uses for it. Every property setter routes
 * through the base UpdateValue. OnSave and OnLoad write and read the six values as attributes
 * under a key prefix supplied by the caller.
 */
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Custom.Definition
{
    public class CustomStatementOutputDefinition : NotifierBase
    {
        private string identifier;
        private string name;
        private string description;
        private CustomOutputArgumentType argumentType;
        private string defaultVariableName;
        private string variableTokenName;

        public string Identifier { get => identifier; set => UpdateValue(value, ref identifier); }
        public string Name { get => name; set => UpdateValue(value, ref name); }
        public string Description { get => description; set => UpdateValue(value, ref description); }
        public CustomOutputArgumentType ArgumentType { get => argumentType; set => UpdateValue(value, ref argumentType); }
        public string DefaultVariableName { get => defaultVariableName; set => UpdateValue(value, ref defaultVariableName); }
        public string VariableTokenName { get => variableTokenName; set => UpdateValue(value, ref variableTokenName); }

        public CustomStatementOutputDefinition()
        {
            // Each new output gets a freshly generated GUID string as its identifier.
            Identifier = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Keeps the source's identifier, so the copy still refers to the same output argument;
        /// CustomStatementGenerator depends on this when it looks up output instances.
        /// </summary>
        public CustomStatementOutputDefinition(CustomStatementOutputDefinition copy)
        {
            Identifier = copy.Identifier;
            Name = copy.Name;
            Description = copy.Description;
            ArgumentType = copy.ArgumentType;
            DefaultVariableName = copy.DefaultVariableName;
            VariableTokenName = copy.VariableTokenName;
        }

        public void OnSave(SerializationProperty property, string key)
        {
            // Keys are the prefix plus the property name. For example, key Output0 stores
            // Output0Identifier, Output0Name and so on, so several outputs can share one property.
            property.Add(key + "Identifier", Identifier);
            property.Add(key + "Name", Name);
            property.Add(key + "Description", Description);
            // The argument type is cast to System.Enum so it is passed as an enum value.
            property.Add(key + "ArgumentType", (System.Enum)ArgumentType);
            property.Add(key + "DefaultVariableName", DefaultVariableName);
            property.Add(key + "VariableTokenName", VariableTokenName);
        }

        public void OnLoad(SerializationProperty property, string key)
        {
            // OnLoad must be given the same key used in OnSave to find these attributes.
            Identifier = property.GetAttribute<string>(key + "Identifier");
            Name = property.GetAttribute<string>(key + "Name");
            Description = property.GetAttribute<string>(key + "Description");
            ArgumentType = property.GetAttribute<CustomOutputArgumentType>(key + "ArgumentType");
            DefaultVariableName = property.GetAttribute<string>(key + "DefaultVariableName");
            VariableTokenName = property.GetAttribute<string>(key + "VariableTokenName");
        }
    }
}
