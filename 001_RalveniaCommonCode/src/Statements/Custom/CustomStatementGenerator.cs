/*
 * Produces the code lines for one use of a custom statement by text substitution. Generate first
 * maps each input's variable token to a code-ready value taken from the statement instance. It
 * then rewrites every segment code line by replacing those tokens, and finally registers each
 * output's token with the segment as a variable tied to that instance's output argument. The
 * segment lines and the copies of the input and output definitions are captured at construction,
 * so each Generate call only reads them. Scalars are inserted as their value text, strings are
 * wrapped in double quotes, and link inputs are inserted by the linked item's name.
 */
using System.Collections.Generic;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Custom.Definition;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Custom
{
    public class CustomStatementGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Template code lines holding the variable token names. This class never changes them;
        /// each Generate writes substituted copies to the segment.
        /// </summary>
        private readonly string[] segmentLines;

        /// <summary>
        /// Copied per element into new arrays, so the generator keeps its own input list,
        /// independent of later additions to or removals from the definition's Inputs.
        /// </summary>
        private readonly CustomStatementInputDefinition[] inputDefinitions;
        private readonly CustomStatementOutputDefinition[] outputDefinitions;

        public CustomStatementGenerator(ILanguageService languageService, CustomStatementDefinition customSkillDefinition) : base(languageService)
        {
            // The statement segment does not change, only the output will change
            segmentLines = customSkillDefinition.SegmentCode;

            // Create local copies becuase we will be modifying the variable token names
            List<CustomStatementInputDefinition> inputs = new List<CustomStatementInputDefinition>();
            foreach (CustomStatementInputDefinition inputDefinition in customSkillDefinition.Inputs)
            {
                inputs.Add(new CustomStatementInputDefinition(inputDefinition));
            }
            inputDefinitions = inputs.ToArray();

            // Create local copies becuase we will be modifying the variable token names
            List<CustomStatementOutputDefinition> outputs = new List<CustomStatementOutputDefinition>();
            // The copy constructor copies every field, VariableTokenName included, so the output
            // tokens match the definition as it was at construction time.
            foreach (CustomStatementOutputDefinition outputDefinition in customSkillDefinition.Outputs)
            {
                outputs.Add(new CustomStatementOutputDefinition(outputDefinition));
            }
            outputDefinitions = outputs.ToArray();
        }

        /// <summary>
        /// Reads every argument value from the segment's statement instance. Lines and variables
        /// are appended to the segment after whatever it already holds.
        /// </summary>
        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            // Keys are the input token names exactly as written. Dictionary.Add throws if two
            // inputs share a token name, so token names must be unique within a definition.
            Dictionary<string, string> inputDictionary = new Dictionary<string, string>();

            // Add input variables
            foreach (CustomStatementInputDefinition inputDefinition in inputDefinitions)
            {
                // An argument type not listed here adds no entry, so its token text stays in the
                // code lines as written.
                switch (inputDefinition.ArgumentType)
                {
                    case CustomInputArgumentType.Integer:
                    case CustomInputArgumentType.Double:
                    case CustomInputArgumentType.Boolean:
                    // A selection list contributes its stored int index, not the display text.
                    case CustomInputArgumentType.SelectionList:
                        string value = GetArgumentValueType(instance, inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, value);
                        break;
                    case CustomInputArgumentType.String:
                        string text = GetArgumentValueType(instance, inputDefinition.Identifier);
                        // For example, a String input with value abc and token %msg% turns the
                        // line print(%msg%) into print("abc").
                        inputDictionary.Add(inputDefinition.VariableTokenName, "\"" + text + "\"");
                        break;
                    case CustomInputArgumentType.Profile:
                        GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>(inputDefinition.Identifier);
                        // A missing link inserts an empty string, so the token is removed from the
                        // code line rather than left in it.
                        inputDictionary.Add(inputDefinition.VariableTokenName, profileLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.Location:
                        GplLocationLink locationLink = instance.GetInputArgument<GplLocationLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, locationLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.Path:
                        GplPathLink pathLink = instance.GetInputArgument<GplPathLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, pathLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.LocationArray:
                        GplLocationArrayLink locationArrayLink = instance.GetInputArgument<GplLocationArrayLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, locationArrayLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.Pallet:
                        GplPalletLink palletLink = instance.GetInputArgument<GplPalletLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, palletLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.Frame:
                        GplFrameLink frameLink = instance.GetInputArgument<GplFrameLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, frameLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.NumericVariable:
                        GplNumericVariableLink numericVariableLink = instance.GetInputArgument<GplNumericVariableLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, numericVariableLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.NumericVariableArray:
                        GplNumericVariableArrayLink numericVariableArrayLink = instance.GetInputArgument<GplNumericVariableArrayLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, numericVariableArrayLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.StringVariable:
                        GplStringVariableLink stringVariableLink = instance.GetInputArgument<GplStringVariableLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, stringVariableLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.StringVariableArray:
                        GplStringVariableArrayLink stringVariableArrayLink = instance.GetInputArgument<GplStringVariableArrayLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, stringVariableArrayLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.PalletArray:
                        GplPalletArrayLink palletArrayLink = instance.GetInputArgument<GplPalletArrayLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, palletArrayLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.VisionProcess:
                        VisionProcessLink visionProcessLink = instance.GetInputArgument<VisionProcessLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, visionProcessLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.VisionTool:
                        VisionToolLink visionToolLink = instance.GetInputArgument<VisionToolLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, visionToolLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.VisionProject:
                        VisionProjectLink visionProjectLink = instance.GetInputArgument<VisionProjectLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, visionProjectLink?.Name ?? "");
                        break;
                    case CustomInputArgumentType.VisionTemplate:
                        VisionTemplateLink visionTemplateLink = instance.GetInputArgument<VisionTemplateLink>(inputDefinition.Identifier);
                        inputDictionary.Add(inputDefinition.VariableTokenName, visionTemplateLink?.Name ?? "");
                        break;
                }
            }

            // Add all code lines
            foreach (string codeLine in segmentLines)
            {
                // Every line is given the full token set, so a token may appear on any line and
                // any number of times.
                string code = Substitute(codeLine, inputDictionary);
                segment.Lines.Add(code);
            }

            // Add output variables
            foreach (CustomStatementOutputDefinition outputDefinition in outputDefinitions)
            {
                // Output token names are trimmed before use, while input token names are used
                // untrimmed.
                string variableTokenName = outputDefinition.VariableTokenName.Trim();
                OutputArgumentInstance outputArgumentInstance = instance.FindOutputArgument(outputDefinition.Identifier);
                
                // The third argument wraps the output argument instance's identifier in ^{ }^
                // markers, which ties the generated variable to that output; DefaultVariableName
                // is passed alongside.
                segment.AddVariable(variableTokenName, outputDefinition.DefaultVariableName, "^{" + outputArgumentInstance.Identifier + "}^");
            }
        }

        /// <summary>
        /// Applies each pair with String.Replace across the whole line, in dictionary enumeration
        /// order. For example, with %a% mapped to 5 and %b% to 7, "%a%+%b%" becomes "5+7". A value
        /// that contains another token's text can be rewritten by a later pair.
        /// </summary>
        private string Substitute(string line, Dictionary<string, string> inputDictionary)
        {
            foreach (KeyValuePair<string, string> pair in inputDictionary)
            {
                line = line.Replace(pair.Key, pair.Value);
            }
            return line;
        }
    }
}
