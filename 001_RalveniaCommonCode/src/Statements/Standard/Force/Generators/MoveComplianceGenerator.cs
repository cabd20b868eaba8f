/*
 * Turns one compliant-move statement into program lines. It reads the instance's inputs, declares
 * a placeholder result variable tied to the "WasTriggerFound" output, and appends a single
 * assignment that calls Force_MoveComply. The placeholder is registered on the segment before any
 * emitted line uses it, and the call's return value reaches the statement's output through that
 * variable.
 */
using System;

using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Generators
{
    /// <summary>
    /// Generator for GPL_MoveCompliance Statement
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase" />
    public class MoveComplianceGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="languageService">Language service</param>
        public MoveComplianceGenerator(ILanguageService languageService) : base(languageService)
        {
   
        }

        /// <summary>
        /// Generate Code
        /// </summary>
        /// <param name="segment">Code Segment</param>
        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            // The flag is written as literal text through StringUtils.ToString, not through
            // GetArgumentValueType, so its value is fixed when the code is generated.
            bool useForceThreshold = instance.GetInputArgument<bool>("UseForceThreshold");

            GplProfileLink profile = instance.GetInputArgument<GplProfileLink>("Profile");

            GplLocationLink location = instance.GetInputArgument<GplLocationLink>("Location");

            // The result is dereferenced when the variable is registered, so the statement must
            // define an output named "WasTriggerFound".
            OutputArgumentInstance wasForceFound = instance.FindOutputArgument("WasTriggerFound");

            string forceVariable = "@WAS_FORCE_FOUND@";

            // The third value wraps the output argument's identifier in ^{ and }^, which ties the
            // placeholder to that output.
            segment.AddVariable(forceVariable, "wasForceFound", "^{" +  wasForceFound.Identifier + "}^");
            segment.Lines.Add("Dim " + forceVariable + " As Double");

            // Each call returns text that is pasted verbatim into the call below, in the same
            // order as the parameters.
            string force = GetArgumentValueType(instance, "ComplianceForce");
            string gain = GetArgumentValueType(instance, "ComplianceGainPercent");
            string threshold = GetArgumentValueType(instance, "ForceThreshold");
            string maxOvershoot = GetArgumentValueType(instance, "MaximumOvershoot");
            string timeout = GetArgumentValueType(instance, "Timeout");

            // Profile and location are passed by Name, so both links must be set; a null link
            // throws NullReferenceException here.
            segment.Lines.Add(forceVariable + " = Force_MoveComply("

              + StringUtils.ToString(useForceThreshold) + ", "

              + profile.Name + ", "

              + location.Name + ", "

              + force + ", "

              + gain + ", "

              + threshold + ", "

              + maxOvershoot + ", "

              + timeout + ")"

              );
        }


      

 
    }
}
