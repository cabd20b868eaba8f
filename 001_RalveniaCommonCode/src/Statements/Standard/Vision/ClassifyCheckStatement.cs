/*
 * Defines the classify-check vision statement. The constructor registers a vision process and
 * tool, a settling time, a picture location and a motion profile as inputs, plus an integer result
 * and a double confidence as outputs. StatementArgumentText reads the process and location back
 * from an instance to build a one-line summary. GetResources lists two fixed resource identifiers,
 * the same for every instance. The string constants are the keys shared by the registration calls
 * and the later GetInputArgument lookups, so both sides must use the same constant.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    ///     Checks the classification of a result.
    /// </summary>
    public class ClassifyCheckStatement : StatementDefinitionBase
    {
		#region Statement Properties

		/// <summary>
		/// Statement identifier handed to the base constructor together with the display-name and
		/// description resource keys.
		/// </summary>
		public const string Statement_Identifier = "GPL_ClassifyCheck";

		#endregion

		#region Argument Identifiers

		/// <summary>
		/// Each argument constant is both the name registered in the constructor and the key later
		/// passed to GetInputArgument, so a registration and its lookup must use the same constant.
		/// </summary>
		public const string Argument_VisionProcess = "Process";
		public const string Argument_VisionTool = "Tool";
        public const string Argument_SettlingTime = "SettlingTime";
		public const string Argument_Location = "PictureLocation";
		public const string Argument_Profile = "Profile";

        /// <summary>
        /// Output keys registered with AddOutputArgument: the result is typed int and the
        /// confidence double.
        /// </summary>
        public const string Output_ClassifyResult = "ClassifyResult";
		public const string Output_ClassifyConfidence = "ClassifyConfidence";

		#endregion

		/// <summary>
		///     Constructs the statement.
		/// </summary>
		/// <param name="languageService">The language service.</param>
		public ClassifyCheckStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_ClassifyCheckStatement_DisplayName", "Code_ClassifyCheckStatement_Description")
        {
            Version = 3;
            Category = Translate("Code_StatementCategory_Vision");

            AddInputArgument<VisionProcessLink>(Argument_VisionProcess,
                "Code_ClassifyCheckStatement_Argument_VisionProcess",
                "Code_InputArgumentCategory_VisionLinks",
                true);

            // The constraint is built from the Tool and Process identifiers, so it refers to the
            // Process argument by name and depends on both constants matching their registrations.
            AddInputArgument<VisionToolLink>(Argument_VisionTool,
                "Code_ClassifyCheckStatement_Argument_VisionTool",
                "Code_InputArgumentCategory_VisionLinks",
                true,
                new InputArgumentVisionToolProcessConstraint(Argument_VisionTool, Argument_VisionProcess));

            AddInputArgument<int>(Argument_SettlingTime,
                "Code_ClassifyCheckStatement_Argument_SettlingTime", 
                "Code_InputArgumentCategory_Motion",
                true);

            AddInputArgument<GplLocationLink>(Argument_Location,
                "Code_ClassifyCheckStatement_Argument_Location",
                "Code_InputArgumentCategory_Motion",
                true);

            AddInputArgument<GplProfileLink>(Argument_Profile,
                "Code_ClassifyCheckStatement_Argument_Profile",
                "Code_InputArgumentCategory_Motion",
                true);

            AddOutputArgument<int>(Output_ClassifyResult, "Code_ClassifyCheckStatement_Output_ClassifyResult");

            AddOutputArgument<double>(Output_ClassifyConfidence, "Code_ClassifyCheckStatement_Output_ClassifyConfidence");
        }
		
        /// <summary>
        ///     Gets the text description of the input arguments for this statement.
        /// </summary>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="state">The sequence state at the time of the call, or null if the sequence is not running.</param>
        /// <param name="instance">The statement instance.</param>
        /// <returns></returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
	        // Either link may be unset; the null-conditional reads below then pass null, which
	        // string.Format renders as an empty string rather than throwing.
	        VisionProcessLink process = instance.GetInputArgument<VisionProcessLink>(Argument_VisionProcess);
			GplLocationLink location = instance.GetInputArgument<GplLocationLink>(Argument_Location);

			// The translated format string receives the process name as {0} and the location name
			// as {1}; the settling time, tool and profile do not appear in the summary.
			return string.Format(Translate("Code_ClassifyCheckStatement_ArgumentText"), process?.Name, location?.Name);
        }

        /// <summary>
        /// Builds a new array on each call with the same two identifiers, ignoring the instance:
        /// the classify-check vision resource and the move resource from the motion resources
        /// namespace.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance) =>
            new[]
            {
                Resources.ClassifyCheckResource.ResourceIdentifier,
				MoveResource.ResourceIdentifier
            };
	}
}
