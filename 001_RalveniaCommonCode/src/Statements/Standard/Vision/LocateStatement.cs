using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    ///     Runs a vision process.
    /// </summary>
    public class LocateStatement : StatementDefinitionBase
    {
		#region Statement Properties

		/// <summary>
		/// This identifier string is the key the statement is registered and looked up by, so
		/// changing its value makes it a different statement.
		/// </summary>
		public const string Statement_Identifier = "GPL_Locate";

		#endregion

		#region Argument Identifiers

		public const string Argument_VisionProcess = "Process";
		public const string Argument_SettlingTime = "SettlingTime";

		/// <summary>
		/// ResultCount is the output holding the number of results the process produced.
		/// </summary>
		public const string Output_ResultCount = "ResultCount";

		#endregion

		/// <summary>
		///     Constructs the statement.
		/// </summary>
		/// <param name="languageService">The language service.</param>
		public LocateStatement(ILanguageService languageService)
			: base(languageService, Statement_Identifier, "Code_LocateStatement_DisplayName", "Code_LocateStatement_Description")
		{
            Version = 2;
            Category = Translate("Code_StatementCategory_Vision");

            AddInputArgument<VisionProcessLink>(Argument_VisionProcess,
				"Code_LocateStatement_Argument_VisionProcess",
				"Code_InputArgumentCategory_VisionLinks",
				true);

			AddInputArgument<int>(Argument_SettlingTime,
				"Code_LocateStatement_Argument_SettlingTime",
				"Code_InputArgumentCategory_Motion",
				true);

			AddOutputArgument<int>(Output_ResultCount, "Code_LocateStatement_Output_ResultCount");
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
	        VisionProcessLink process = instance.GetInputArgument<VisionProcessLink>(Argument_VisionProcess);

			// An unset process gives a null name, which is formatted as empty text.
			return string.Format(Translate("Code_LocateStatement_Locate"), process?.Name);
        }

        /// <summary>
        /// The stereo locator and calibration modules are listed here as well as the vision module,
        /// for every instance.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance) =>
            new[]
            {
                Resources.PvVisionResource.ResourceIdentifier,
                Resources.StereoLocatorSourceResource.ResourceIdentifier,
				Resources.StereoCalibrationSourceResource.ResourceIdentifier,
				Resources.VisionUtilityFunctionsSourceResource.ResourceIdentifier
            };
    }
}
