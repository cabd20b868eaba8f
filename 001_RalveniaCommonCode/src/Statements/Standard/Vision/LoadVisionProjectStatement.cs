/*
 * Defines the load-vision-project statement, where one Mode input chooses how the project is
 * named: a literal project file name, a string variable link, or an existing project link.
 * IsInputArgumentVisible and CanSetDefault apply the same mode switch, so only the input that
 * matches the mode is shown or can take a default. StatementArgumentText summarizes with the
 * chosen name, or with a translated undefined-project text. GetResources returns one fixed
 * resource identifier.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    ///     Load the vision project.
    /// </summary>
    public class LoadVisionProjectStatement : StatementDefinitionBase
    {
        #region Statement Properties

        public const string Statement_Identifier = "GPL_LoadVisionProject";

        #endregion

        #region Argument Identifiers

        /// <summary>
        /// Mode chooses which of the other three inputs applies; each handled mode value matches
        /// exactly one of them.
        /// </summary>
        public const string Argument_Mode = "Mode";
        public const string Argument_ExistingProject = "ExistingProject";
        public const string Argument_Variable = "Variable";
        /// <summary>
        /// NamedProject is stored as a plain string, so the summary checks it for null or empty
        /// rather than for a null link.
        /// </summary>
        public const string Argument_NamedProject = "NamedProject";

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadVisionProjectStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        public LoadVisionProjectStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_LoadVisionProjectStatement_DisplayName", "Code_LoadVisionProjectStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Vision");
            
            AddInputArgument<LoadVisionProjectMode>(Argument_Mode,
                    "Code_LoadVisionProjectStatement_Argument_Mode",
                    "Code_InputArgumentCategory_Configuration",
                    true);

            AddInputArgument<VisionProjectLink>(Argument_ExistingProject,
                    "Code_LoadVisionProjectStatement_Argument_ExistingProject",
                    "Code_InputArgumentCategory_Configuration",
                    false);

            AddInputArgument<GplStringVariableLink>(Argument_Variable,
                    "Code_LoadVisionProjectStatement_Argument_Variable",
                    "Code_InputArgumentCategory_Configuration",
                    false);

            AddInputArgument<string>(Argument_NamedProject,
                    "Code_LoadVisionProjectStatement_Argument_NamedProject",
                    "Code_InputArgumentCategory_Configuration",
                    false);
        }

        /// <summary>
        /// Determines if the specified input argument is visible for the provided statement instance.
        /// </summary>
        /// <param name="argumentIdentifier">The input argument identifier.</param>
        /// <param name="instance">The statement instance.</param>
        /// <returns>True if the input argument is visible; otherwise, false.</returns>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Mode is always shown. Without this return the switch below would hide it, because no
            // case matches the Mode identifier.
            if (argumentIdentifier == Argument_Mode)
            {
                return true;
            }

            bool isVisible = false;
            // An unknown mode value leaves isVisible false, hiding all three project inputs.
            switch (instance.GetInputArgument<LoadVisionProjectMode>(Argument_Mode))
            {
                case LoadVisionProjectMode.NamedProject:
                    // Example: in NamedProject mode, NamedProject is shown while Variable and
                    // ExistingProject are hidden.
                    isVisible = (argumentIdentifier == Argument_NamedProject);
                    break;
                case LoadVisionProjectMode.Variable:
                    isVisible = (argumentIdentifier == Argument_Variable);
                    break;
                case LoadVisionProjectMode.ExistingProject:
                    isVisible = (argumentIdentifier == Argument_ExistingProject);
                    break;
            }

            return isVisible;
        }

        /// <summary>
        /// Gets the text description of the input arguments for this statement.
        /// </summary>
        /// <param name="statementRegistry">The statement registry.</param>
        /// <param name="state">The sequence state at the time of the call, or null if the sequence is not running.</param>
        /// <param name="instance">The statement instance.</param>
        /// <returns></returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            LoadVisionProjectMode mode = instance.GetInputArgument<LoadVisionProjectMode>(Argument_Mode);
			// Starts as the translated undefined text and is replaced only when the selected input
			// holds a usable value.
			string projectName = Translate("Code_LoadVisionProjectStatement_UndefinedProject");
	    switch (mode)
            {
                case LoadVisionProjectMode.NamedProject:
                    string projectFileName = instance.GetInputArgument<string>(Argument_NamedProject);
                    // An empty file name counts as unset, so the summary shows the undefined text
                    // instead of a blank.
                    if (!string.IsNullOrEmpty(projectFileName))
                    {
                        projectName = projectFileName;
                    }
                    break;

                case LoadVisionProjectMode.Variable:
                    GplStringVariableLink variable = instance.GetInputArgument<GplStringVariableLink>(Argument_Variable);
                    // A non-null link is used even if its Name is null; string.Format then renders
                    // an empty name.
                    if (variable != null)
                    {
                        projectName = variable.Name;
                    }
                    break;

                case LoadVisionProjectMode.ExistingProject:
                    VisionProjectLink project = instance.GetInputArgument<VisionProjectLink>(Argument_ExistingProject);
                    if (project != null)
                    {
                        projectName = project.Name;
                    }
                    break;

            }

            // The single {0} placeholder receives the chosen name.
            return string.Format(Translate("Code_LoadVisionProjectStatement_Text"), projectName);
        }

        /// <summary>
        /// One identifier, regardless of mode or instance.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance) =>
            new[]
            {
                Resources.LoadVisionProjectResource.ResourceIdentifier
            };

        /// <summary>
        /// Uses the same mode switch as IsInputArgumentVisible, but matches on the definition's
        /// Identifier and has no early return for Mode. The Mode argument itself therefore yields
        /// false here, while the input that matches the current mode yields true.
        /// </summary>
        public override bool CanSetDefault(InputArgumentDefinition definition, StatementInstance instance)
        {
            LoadVisionProjectMode mode = instance.GetInputArgument<LoadVisionProjectMode>(Argument_Mode);
            bool isVisible = false;
            switch (mode)
            {
                case LoadVisionProjectMode.NamedProject:
                    isVisible = (definition.Identifier == Argument_NamedProject);
                    break;
                case LoadVisionProjectMode.Variable:
                    isVisible = (definition.Identifier == Argument_Variable);
                    break;
                case LoadVisionProjectMode.ExistingProject:
                    isVisible = (definition.Identifier == Argument_ExistingProject);
                    break;
            }
            return isVisible;
        }
    }
}
