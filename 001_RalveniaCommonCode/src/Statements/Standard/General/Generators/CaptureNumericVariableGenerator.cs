/*
 * Emits GPL that copies a numeric variable into a local Double and binds that local to the
 * statement's Value output through the segment's variable table. By default the local is named
 * num. With ForceVariableName set, it uses LocalReferenceName instead. Several capture statements
 * that share that name get a single declaration, written by the first of them in the instruction
 * list.
 */
using System;
using System.Linq;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    public class CaptureNumericVariableGenerator : StatementGeneratorBase
    {
        public CaptureNumericVariableGenerator(ILanguageService languageService) : base(languageService) { }

        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;
            var variable = statementInstance.GetInputArgument<Common.Code.DataTypes.Gpl.GplNumericVariableLink>("Variable");
            var useReferenceName = statementInstance.GetInputArgument<bool>("ForceVariableName");

            var variableName = "num";

            if (useReferenceName)
            {
                variableName = statementInstance.GetInputArgument<string>("LocalReferenceName");
            }

            // The token @VARIABLE@ appears in the emitted lines. AddVariable ties it to the chosen
            // name and to the output identifier wrapped as ^{id}^. ResolveName is true only for
            // the default name and false for a forced one.
            var localVariable = "@VARIABLE@";
            var outputVariableValue = statementInstance.FindOutputArgument("Value");
            var localVariableDeclaration = segment.AddVariable(localVariable, variableName, $"^{{{outputVariableValue.Identifier}}}^");
            localVariableDeclaration.ResolveName = !useReferenceName;

            if (useReferenceName)
            {
                // Finds the first capture instruction that forces the same name, and Dim is
                // written only if that instruction is this one. For captures into Total and then
                // total, the first declares the Double and the second only assigns, because the
                // comparison ignores case.
                var matchingVariables = segment.State.Instructions
                .FirstOrDefault(i => IsMatchingVariableReference(variableName, i));
                if (matchingVariables == statementInstance)
                {
                    segment.Lines.Add($"Dim {localVariable} As Double");
                }
            }
            else
            {
                segment.Lines.Add($"Dim {localVariable} As Double");
            }

            segment.Lines.Add($"{localVariable} = {variable.Name}");
        }

        /// <summary>
        /// Matches only GPL_CaptureNumericVariable instances that force a name equal to
        /// variableName, ignoring case.
        /// </summary>
        private bool IsMatchingVariableReference(string variableName, StatementInstance instance)
        {
            if (instance.StatementIdentifier != "GPL_CaptureNumericVariable") return false;
            if(!instance.GetInputArgument<bool>("ForceVariableName")) return false;

            return string.Compare(instance.GetInputArgument<string>("LocalReferenceName"), variableName, true) == 0;
        }
    }
}
