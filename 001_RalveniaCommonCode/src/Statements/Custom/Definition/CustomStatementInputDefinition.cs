/*
 * Describes one input of a custom statement: its identifier, text, argument type, flags, token
 * name and allowed selection values, each raising change notifications through NotifierBase.
 * Besides the parameterless constructor, a copy constructor copies every field. OnSave and OnLoad
 * store the fields as flat attributes of a parent SerializationProperty, each attribute named with
 * the key prefix the parent gives, so several inputs can share one property.
 */
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Custom.Definition
{
    public class CustomStatementInputDefinition : NotifierBase
    {
        /// <summary>
        /// The list is created once and never replaced, and SelectionValues reads and writes it
        /// through copies.
        /// </summary>
        private readonly List<string> selectionValues;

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

        private string description;
        public string Description
        {
            get => description;
            set => UpdateValue(value, ref description);
        }

        private string category;
        public string Category
        {
            get => category;
            set => UpdateValue(value, ref category);
        }

        private CustomInputArgumentType argumentType;
        public CustomInputArgumentType ArgumentType
        {
            get => argumentType;
            set => UpdateValue(value, ref argumentType);
        }
        
        private bool isRequired;
        public bool IsRequired
        {
            get => isRequired;
            set => UpdateValue(value, ref isRequired);
        }

        private string variableTokenName;
        public string VariableTokenName
        {
            get => variableTokenName;
            set => UpdateValue(value, ref variableTokenName);
        }

        private bool includeInArgumentText;
        public bool IncludeInArgumentText
        {
            get => includeInArgumentText;
            set => UpdateValue(value, ref includeInArgumentText);
        }        

        public string[] SelectionValues
        {
            // Each read returns a new array, so editing it does not change the stored values.
            get => selectionValues.ToArray();
            set => UpdateList(value, selectionValues);
        }

        #endregion

        #region Constructors

        public CustomStatementInputDefinition()
        {
            selectionValues = new List<string>();

            // A new input gets a unique GUID identifier unless it is later overwritten, for
            // example by an object initializer or by OnLoad.
            Identifier = Guid.NewGuid().ToString();
        }

        public CustomStatementInputDefinition(CustomStatementInputDefinition copy)
        {
            selectionValues = new List<string>();

            // The copy keeps the same Identifier, so the original and the copy count as the same
            // input wherever the identifier is compared.
            Identifier = copy.Identifier;
            Name = copy.Name;
            Description = copy.Description;
            Category = copy.Category;
            ArgumentType = copy.ArgumentType;
            IsRequired = copy.IsRequired;
            VariableTokenName = copy.VariableTokenName;
            IncludeInArgumentText = copy.IncludeInArgumentText;
            // The source's getter returns a copy, so the two inputs do not share one list.
            SelectionValues = copy.SelectionValues;
        }

        #endregion

        public void OnSave(SerializationProperty property, string key)
        {
            // Attribute names join the prefix and the field name. For example, key "Input0" gives
            // "Input0Name". The prefix must be unique within the shared property, which the parent
            // ensures by numbering each prefix.
            property.Add($"{key}Identifier", Identifier);
            property.Add($"{key}Name", Name);
            property.Add($"{key}Description", Description);
            property.Add($"{key}Category", Category);
            property.Add($"{key}ArgumentType", ArgumentType);
            property.Add($"{key}IsRequired", IsRequired);
            property.Add($"{key}VariableTokenName", VariableTokenName);
            property.Add($"{key}IncludeInArgumentText", IncludeInArgumentText);
            // Stored as an array and read back with GetAttributeList in OnLoad.
            property.Add($"{key}SelectionValues", SelectionValues);
        }

        public void OnLoad(SerializationProperty property, string key)
        {
            // The names read here must match those written in OnSave. Each value goes through its
            // setter and raises a change notification.
            Identifier = property.GetAttribute<string>($"{key}Identifier");
            Name = property.GetAttribute<string>($"{key}Name");
            Description = property.GetAttribute<string>($"{key}Description");
            Category = property.GetAttribute<string>($"{key}Category");
            ArgumentType = property.GetAttribute<CustomInputArgumentType>($"{key}ArgumentType");
            IsRequired = property.GetAttribute<bool>($"{key}IsRequired");
            VariableTokenName = property.GetAttribute<string>($"{key}VariableTokenName");
            IncludeInArgumentText = property.GetAttribute<bool>($"{key}IncludeInArgumentText");
            SelectionValues = property.GetAttributeList<string>($"{key}SelectionValues");
        }
    }
}
