using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    /// <summary>
    ///     Methods for <see cref="GplSequence" /> utility.
    /// </summary>
    public static class SequenceUitls
    {
        /// <summary>
        ///     Gets all unique <see cref="StatementResource" /> instances inside
        ///     <paramref name="statementRegistry" /> used in the sequence instructions.
        /// </summary>
        /// <param name="statementRegistry">Exposes an <see cref="IStatementRegistry" /> to get resources.</param>
        /// <param name="sequence">The <see cref="GplSequence" /> to search.</param>
        /// <returns>All unique <see cref="StatementResource" /> instances inside <paramref name="statementRegistry" />.</returns>
        public static StatementResource[] GetStatementResources(IStatementRegistry statementRegistry,
            GplSequence sequence)
        {
            // An empty States array gives an empty result rather than null.
            return GetStatementResources(statementRegistry, sequence.States);
        }

        /// <summary>
        ///     Gets all unique <see cref="StatementResource" /> instances inside
        ///     <paramref name="statementRegistry" /> used in the sequence instructions.
        /// </summary>
        /// <param name="statementRegistry">Exposes an <see cref="IStatementRegistry" /> to get resources.</param>
        /// <param name="states">The <see cref="ISequenceState" /> instance array to search.</param>
        /// <returns>All unique <see cref="StatementResource" /> instances inside <paramref name="statementRegistry" />.</returns>
        public static StatementResource[] GetStatementResources(IStatementRegistry statementRegistry,
            ISequenceState[] states)
        {
            // Identifiers are gathered with duplicates first and made unique only at the end, so a
            // resource used by many statements is returned once.
            var resourceIdentifiers = new List<Guid>();
            foreach (var state in states)
            {
                // Every instruction of every state is asked, so a resource needed only in one
                // rarely reached state is still included.
                foreach (var instance in state.Instructions)
                {
                    // GetStatement is expected to resolve every instruction; its result is
                    // dereferenced with no null check.
                    var stateResources = statementRegistry.GetStatement(instance).GetResources(instance);
                    resourceIdentifiers.AddRange(stateResources);
                }
            }

            // Distinct keeps the first-seen order, so resources come back in the order their
            // statements appear across states.
            return resourceIdentifiers.Distinct()
                .Select(ri => statementRegistry.GetResource(ri))
                .Where(r => r != null)
                .ToArray();
        }

        /// <summary>
        ///     Gets the GPL file name for the <paramref name="sequence" />.
        /// </summary>
        /// <param name="sequence">The <see cref="GplSequence" /> to get the GPL file name for.</param>
        public static string GetGplCodeFileName(GplSequence sequence)
        {
            // The file name is taken from the raw sequence name, without going through
            // IGplNameService as the module name does, so it may hold characters the module name
            // would not.
            return sequence.Name + ".gpl";
        }

        /// <summary>
        ///     Gets the name for the module of the <see cref="GplSequence" />.
        /// </summary>
        /// <param name="gplNameService">
        ///     Exposes an <see cref="IGplNameService" /> instance to assert name validity to
        ///     transform.
        /// </param>
        /// <param name="sequence">The <see cref="GplSequence" /> to get the module name for.</param>
        /// <returns>The GPL code module name base on the <paramref name="sequence" /> name.</returns>
        public static string GetModuleName(IGplNameService gplNameService, GplSequence sequence)
        {
            // The prefix is added before parsing so the name service checks the complete module
            // name, for example "Module_Pick" for a sequence named Pick.
            return gplNameService.ParseName("Module_" + sequence.Name);
        }

        /// <summary>
        ///     Get the sequence state tracking variable name.
        /// </summary>
        /// <returns>The tracking variable's unqualified name.</returns>
        public static string GetStateTrackingVariableName()
        {
            // Qualified with the module name for each sequence, this single name never clashes
            // between sequences.
            return "CurrentState";
        }

        /// <summary>
        ///     Get the Qualified sequence state tracking variable name.
        /// </summary>
        /// <param name="gplNameService">
        ///     Exposes an <see cref="IGplNameService" /> instance to assert name validity to
        ///     transform.
        /// </param>
        /// <param name="sequence">The <see cref="GplSequence" /> to generate the variable name for.</param>
        /// <returns>The tracking variable's Qualified name.</returns>
        public static string GetQualifiedStateTrackingVariableName(IGplNameService gplNameService, GplSequence sequence)
        {
            // For a sequence named Pick this gives "Module_Pick.CurrentState", assuming the name
            // service leaves that name as it is.
            return GetQualifiedName(GetModuleName(gplNameService, sequence), GetStateTrackingVariableName());
        }

        /// <summary>
        ///     Get the error tracking variable names.
        /// </summary>
        /// <param name="exceptionVariable">Returns the unqualified name of the variable tracking the current exception value.</param>
        /// <param name="codeVariable">
        ///     Returns the unqualified name of the variable tracking the current error code value. (
        ///     <see cref="int" />)
        /// </param>
        /// <param name="messageVariable">
        ///     Returns the unqualified name of the variable tracking the current error message value. (
        ///     <see cref="string" />)
        /// </param>
        /// <param name="stateVariable">
        ///     Returns the unqualified name of the variable tracking the current error state value. (
        ///     <see cref="int" />)
        /// </param>
        /// <param name="responseMaskVariable">
        ///     Returns the unqualified name of the variable tracking the current error response mask
        ///     value. (<see cref="int" />)
        /// </param>
        /// <param name="responseVariable">
        ///     Returns the unqualified name of the variable tracking the current error response value.
        ///     (<see cref="int" />)
        /// </param>
        /// <param name="errorReportVariable">
        ///     Returns the unqualified name of the variable tracking the current error report string
        ///     value. (<see cref="string" />)
        /// </param>
        public static void GetErrorTrackingVariableNames(out string exceptionVariable, out string codeVariable,
            out string messageVariable, out string stateVariable, out string responseMaskVariable,
            out string responseVariable, out string errorReportVariable)
        {
            // These unqualified names are shared by every sequence; only module qualification
            // keeps them apart, so the qualified and unqualified forms must come from this one
            // method.
            exceptionVariable = "Error_Exception";
            codeVariable = "Error_Code";
            messageVariable = "Error_Message";
            stateVariable = "Error_State";
            responseMaskVariable = "Error_ResponseMask";
            responseVariable = "Error_Response";
            errorReportVariable = "Error_Report";
        }

        /// <summary>
        ///     Get the Qualified error tracking variable names.
        /// </summary>
        /// <param name="gplNameService">
        ///     Exposes an <see cref="IGplNameService" /> instance to assert name validity to
        ///     transform.
        /// </param>
        /// <param name="sequence">The <see cref="GplSequence" /> to generate the variable names for.</param>
        /// <param name="exceptionVariable">
        ///     Returns the qualified name of the variable tracking the current exception value.
        /// </param>
        /// <param name="codeVariable">
        ///     Returns the qualified name of the variable tracking the current error code value. (
        ///     <see cref="int" />)
        /// </param>
        /// <param name="messageVariable">
        ///     Returns the qualified name of the variable tracking the current error message value. (
        ///     <see cref="string" />)
        /// </param>
        /// <param name="stateVariable">
        ///     Returns the qualified name of the variable tracking the current error state value. (
        ///     <see cref="int" />)
        /// </param>
        /// <param name="responseMaskVariable">
        ///     Returns the qualified name of the variable tracking the current error response mask
        ///     value. (<see cref="int" />)
        /// </param>
        /// <param name="responseVariable">
        ///     Returns the qualified name of the variable tracking the current error response value.
        ///     (<see cref="int" />)
        /// </param>
        /// <param name="errorReportVariable">
        ///     Returns the qualified name of the variable tracking the current error report string
        ///     value. (<see cref="string" />)
        /// </param>
        public static void GetQualifiedErrorTrackingVariableNames(IGplNameService gplNameService,
            GplSequence sequence, out string exceptionVariable, out string codeVariable, out string messageVariable,
            out string stateVariable, out string responseMaskVariable, out string responseVariable,
            out string errorReportVariable)
        {
            // The names are taken from the unqualified method rather than repeated, so both
            // methods always agree.
            GetErrorTrackingVariableNames(out var unQualifiedExceptionVariable, out var unQualifiedCodeVariable,
                out var unQualifiedMessageVariable, out var unQualifiedStateVariable,
                out var unQualifiedResponseMaskVariable, out var unQualifiedResponseVariable,
                out var unQualifiedErrorReportVariable);

            // The module name is computed once and reused, so all seven variables are qualified
            // with the same parsed name.
            var moduleName = GetModuleName(gplNameService, sequence);
            exceptionVariable = GetQualifiedName(moduleName, unQualifiedExceptionVariable);
            codeVariable = GetQualifiedName(moduleName, unQualifiedCodeVariable);
            messageVariable = GetQualifiedName(moduleName, unQualifiedMessageVariable);
            stateVariable = GetQualifiedName(moduleName, unQualifiedStateVariable);
            responseMaskVariable = GetQualifiedName(moduleName, unQualifiedResponseMaskVariable);
            responseVariable = GetQualifiedName(moduleName, unQualifiedResponseVariable);
            errorReportVariable = GetQualifiedName(moduleName, unQualifiedErrorReportVariable);
        }

        /// <summary>
        ///     Gets the qualified variable name given the <paramref name="moduleName" /> and
        ///     <paramref name="variableName" />.
        /// </summary>
        /// <param name="moduleName">The module name to qualify with.</param>
        /// <param name="variableName">The variable name to qualify with.</param>
        /// <returns>The qualified variable name with the provided <paramref name="moduleName" />.</returns>
        public static string GetQualifiedName(string moduleName, string variableName)
        {
            // The result is only as valid as its parts; no check is made here, so callers should
            // pass a module name already run through the name service.
            return moduleName + '.' + variableName;
        }
    }
}
