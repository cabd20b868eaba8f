/*
 * Turns a user-authored custom statement definition into a statement definition the registry can
 * show and use. Each custom input becomes an input argument with a mapped .NET or link type, and
 * each custom output becomes an output argument; the resource list and version are copied over.
 * Inputs flagged for argument text are remembered in order, so StatementArgumentText can later
 * render them from a statement instance's values. Selection-list inputs get a
 * CustomInputArgumentSelectionList and are typed as int, matching that list's index values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Custom
{
    public class CustomStatement : StatementDefinitionBase
    {
        /// <summary>
        /// Copied element by element at construction, so later edits to the definition's Resources
        /// are not seen here.
        /// </summary>
        private readonly List<Guid> resourceIdentifiers;
        /// <summary>
        /// Identifiers of the inputs whose values appear in StatementArgumentText, kept in input
        /// order.
        /// </summary>
        private readonly List<string> argumentTextIdentifiers;

        public CustomStatement(ILanguageService languageService, CustomStatementDefinition customSkillDefinition) : base(languageService, customSkillDefinition.Identifier, customSkillDefinition.Name, customSkillDefinition.Description)
        {
            // Arugment text for arguments that should be in the tree view
            argumentTextIdentifiers = new List<string>();

            // Default category name
            Category = Translate("Code_StatementCategory_Custom");

            // Add the definitions
            foreach (CustomStatementInputDefinition input in customSkillDefinition.Inputs)
            {
                // Stays null for every type but SelectionList, so only those arguments get a
                // display list.
                InputArgumentSelectionListBase selectionList = null;
                if (input.ArgumentType == CustomInputArgumentType.SelectionList)
                {
                    // The selection values array is handed over as is, and GetDisplayList returns
                    // it directly.
                    selectionList = new CustomInputArgumentSelectionList(input.SelectionValues);
                }

                // Either the input's own category or the default key is passed through Translate,
                // so a custom input category goes through translation too.
                string categoryName = !string.IsNullOrEmpty(input.Category) ? input.Category : "Code_InputArgumentCategory_Configuration";
                InputArgumentDefinition inputArgumentDefinition =
                    new InputArgumentDefinition(
                        input.Identifier,
                        input.Name,
                        input.Description,
                        Translate(categoryName),
                        FindType(input.ArgumentType),
                        selectionList,
                        input.IsRequired);

                AddInputArgument(inputArgumentDefinition);

                if (input.IncludeInArgumentText)
                {
                    argumentTextIdentifiers.Add(inputArgumentDefinition.Identifier);
                }
            }
            // Outputs take no category or selection list, only a type from the output overload of
            // FindType.
            foreach (CustomStatementOutputDefinition output in customSkillDefinition.Outputs)
            {
                OutputArgumentDefinition outputArgumentDefinition =
                    new OutputArgumentDefinition(
                        output.Identifier,
                        output.Name,
                        output.Description,
                        FindType(output.ArgumentType));

                AddOutputArgument(outputArgumentDefinition);
            }

            // Resource identifiers
            resourceIdentifiers = new List<Guid>();
            foreach (Guid resourceId in customSkillDefinition.Resources)
            {
                resourceIdentifiers.Add(resourceId);
            }

            // Store version number
            Version = customSkillDefinition.VersionNumber;

            // Category name
            if (!string.IsNullOrEmpty(customSkillDefinition.Category))
            {
                // Unlike the input categories, the statement category is used as given, without
                // Translate, and it replaces the translated default set earlier.
                Category = customSkillDefinition.Category;
            }
        }

        /// <summary>
        /// Maps each input type to the data type stored for the argument. Link-style inputs map to
        /// their link classes, and any unlisted value falls back to int.
        /// </summary>
        private Type FindType(CustomInputArgumentType argumentType)
        {
            Type type = null;
            switch (argumentType)
            {
                case CustomInputArgumentType.Integer:
                    type = typeof(int);
                    break;
                case CustomInputArgumentType.Double:
                    type = typeof(double);
                    break;
                case CustomInputArgumentType.Boolean:
                    type = typeof(bool);
                    break;
                case CustomInputArgumentType.String:
                    type = typeof(string);
                    break;
                // A selection stores the chosen index, which CustomInputArgumentSelectionList
                // reads and writes as an int.
                case CustomInputArgumentType.SelectionList:
                    type = typeof(int);
                    break;
                case CustomInputArgumentType.Profile:
                    type = typeof(GplProfileLink);
                    break;
                case CustomInputArgumentType.Location:
                    type = typeof(GplLocationLink);
                    break;
                case CustomInputArgumentType.Path:
                    type = typeof(GplPathLink);
                    break;
                case CustomInputArgumentType.LocationArray:
                    type = typeof(GplLocationArrayLink);
                    break;
                case CustomInputArgumentType.NumericVariable:
                    type = typeof(GplNumericVariableLink);
                    break;
                case CustomInputArgumentType.NumericVariableArray:
                    type = typeof(GplNumericVariableArrayLink);
                    break;
                case CustomInputArgumentType.StringVariable:
                    type = typeof(GplStringVariableLink);
                    break;
                case CustomInputArgumentType.StringVariableArray:
                    type = typeof(GplStringVariableArrayLink);
                    break;
                case CustomInputArgumentType.Pallet:
                    type = typeof(GplPalletLink);
                    break;
                case CustomInputArgumentType.PalletArray:
                    type = typeof(GplPalletArrayLink);
                    break;
                case CustomInputArgumentType.Frame:
                    type = typeof(GplFrameLink);
                    break;
                case CustomInputArgumentType.VisionProcess:
                    type = typeof(VisionProcessLink);
                    break;
                case CustomInputArgumentType.VisionTool:
                    type = typeof(VisionToolLink);
                    break;
                case CustomInputArgumentType.VisionProject:
                    type = typeof(VisionProjectLink);
                    break;
                case CustomInputArgumentType.VisionTemplate:
                    type = typeof(VisionTemplateLink);
                    break;
                default:
                    type = typeof(int);
                    break;
            }
            return type;
        }

        /// <summary>
        /// Outputs support only the four scalar types; any other value falls back to int.
        /// </summary>
        private Type FindType(CustomOutputArgumentType argumentType)
        {
            Type type = null;
            switch (argumentType)
            {
                case CustomOutputArgumentType.Integer:
                    type = typeof(int);
                    break;
                case CustomOutputArgumentType.Double:
                    type = typeof(double);
                    break;
                case CustomOutputArgumentType.Boolean:
                    type = typeof(bool);
                    break;
                case CustomOutputArgumentType.String:
                    type = typeof(string);
                    break;
                default:
                    type = typeof(int);
                    break;
            }
            return type;
        }

        /// <summary>
        /// Builds text such as "Speed '50' Target 'P1' " from the inputs flagged for argument text.
        /// Each contributes its display name and its quoted value, and a trailing space is left
        /// after each.
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string id in argumentTextIdentifiers)
            {
                InputArgumentDefinition definition = FindInputArgument(id);
                InputArgumentInstance argument = instance.FindInputArgument(id);
                // Skips an identifier when either the definition or the instance lacks that
                // argument, so a mismatch between them silently drops that entry.
                if (definition != null && argument != null)
                {
                    builder.Append(definition.DisplayName);
                    if (typeof(ILinkableType).IsAssignableFrom(definition.DataType))
                    {
                        // Link types show the linked item's name, or ??? when no link is set;
                        // every other type is formatted by FormatArgumentText.
                        string linkName = argument.GetValue<ILinkableType>()?.Name ?? "???";
                        builder.Append(" '" + linkName + "' ");
                    }
                    else
                    {
                        string text = FormatArgumentText(statementRegistry, state, instance, id);
                        builder.Append(" '" + text + "' ");
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Ignores the instance and returns the same resource list every time. It builds a new
        /// array on each call, so callers cannot change the stored list.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            return resourceIdentifiers.ToArray();
        }
    }
}
