/*
 * Static helpers for sequence code generation. One set gathers the statement resources used by a
 * sequence and finds the project-include resources that have no matching file in a project. The
 * other set builds the names used by the generated code: the .gpl file name, the module name, the
 * state-tracking variable and the error-tracking variables. Qualified names join the module name
 * and the variable name with a dot. The module name is what gplNameService.ParseName returns for
 * "Module_" followed by the sequence name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public static class SequenceUtils
    {
        public static StatementResource[] GetStatementResources(IStatementRegistry statementRegistry, GplSequence sequence)
        {
            // Works on the States snapshot of the sequence.
            return GetStatementResources(statementRegistry, sequence.States);
        }

        public static StatementResource[] GetStatementResources(IStatementRegistry statementRegistry, ISequenceState[] states)
        {
            var resourceIds = new List<Guid>();

            foreach (var state in states)
            {
                foreach (var statement in state.Instructions)
                {
                    // Each instruction is looked up in the registry, and its definition reports
                    // the resource ids that this instance uses.
                    var stmt = statementRegistry.GetStatement(statement);
                    var resources = stmt.GetResources(statement);

                    resourceIds.AddRange(resources);
                }
            }

            // Distinct on the Guids keeps each resource once, in order of first use, state by
            // state. Ids the registry resolves to null are dropped.
            return resourceIds
                .Distinct()
                .Select(ri => statementRegistry.GetResource(ri))
                .Where(r => r != null)
                .ToArray();
        }

        /// <summary>
        /// The sequence's project-include resources that have no file in the project; an installed
        /// file resource counts as present under any of its expected names. Names match ignoring
        /// case.
        /// </summary>
        public static StatementResource[] GetMissingProjectResources(IStatementRegistry statementRegistry, GplSequence sequence, GplProject project)
        {
            return GetStatementResources(statementRegistry, sequence)
                .Where(r => r.Mode == ResourceMode.ProjectInclude)
                .Where(r => !((r as InstalledFileResource)?.ExpectedResourceNames ?? new[] { r.FileName })
                    .Any(name => project.Files.Any(f => string.Compare(f.Name, name, true) == 0)))
                .ToArray();
        }

        public static string GetGplCodeFileName(string sequenceName)
        {
            // Gives the same file name that SequenceStackResolver looks for in the stack frames.
            return $"{sequenceName}.gpl";
        }

        public static string GetModuleName(IGplNameService gplNameService, string sequenceName)
        {
            return gplNameService.ParseName($"Module_{sequenceName}");
        }

        public static string GetStateTrackingVariableName()
        {
            return "CurrentState";
        }

        public static string GetQualifiedStateTrackingVariableName(IGplNameService gplNameService, string sequenceName)
        {
            // With a module name M this gives "M.CurrentState".
            return GetQualifiedName(GetModuleName(gplNameService, sequenceName), GetStateTrackingVariableName());
        }

        public static void GetErrorTrackingVariableNames(
            out string exceptionVariable,
            out string codeVariable,
            out string codePreviousVariable,
            out string messageVariable,
            out string stateVariable, 
            out string responseMaskVariable,
            out string responseVariable, 
            out string errorReportVariable)
        {
            exceptionVariable = "Error_Exception";
            codeVariable = "Error_Code";
            codePreviousVariable = "Error_Code_Previous";
            messageVariable = "Error_Message";
            stateVariable = "Error_State";
            responseMaskVariable = "Error_ResponseMask";
            responseVariable = "Error_Response";
            errorReportVariable = "Error_Report";
        }

        public static void GetQualifiedErrorTrackingVariableNames(
            IGplNameService gplNameService,
            string sequenceName,
            out string exceptionVariable,
            out string codeVariable,
            out string messageVariable,
            out string stateVariable,
            out string responseMaskVariable,
            out string responseVariable,
            out string errorReportVariable)
        {
            // Error_Code_Previous is discarded here, so it has no qualified form and is used only
            // by its bare name.
            GetErrorTrackingVariableNames(out var eVariable, out var cVariable, out var _, out var mVariable, out var sVariable, out var rMaskVariable, out var rVariable, out var errVariable);
            var moduleName = GetModuleName(gplNameService, sequenceName);

            exceptionVariable = GetQualifiedName(moduleName, eVariable);
            codeVariable = GetQualifiedName(moduleName, cVariable);
            messageVariable = GetQualifiedName(moduleName, mVariable);
            stateVariable = GetQualifiedName(moduleName, sVariable);
            responseMaskVariable = GetQualifiedName(moduleName, rMaskVariable);
            responseVariable = GetQualifiedName(moduleName, rVariable);
            errorReportVariable = GetQualifiedName(moduleName, errVariable);
        }

        public static string GetQualifiedName(string moduleName, string variableName)
        {
            // The parts are not checked; an empty module name gives ".name".
            return $"{moduleName}.{variableName}";
        }
    }
}
