/*
 * Defines the statement that detects a height at a location. The constructor registers four input
 * arguments under fixed identifier strings, StatementArgumentText builds a one-line summary from
 * two of them, and GetResources names the resources the statement claims. Instances read their
 * values back by the same identifier strings, so these constants link the definition to each
 * instance.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class DetectHeightStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_DetectHeight";

        // Argument identifiers must be unique for this statement alone
        public const string Argument_QuickMode = "QuickMode";
        public const string Argument_MaxSearchDistance = "MaximumSearchDistance";
        public const string Argument_MaxForce = "MaximumForce";
        public const string Argument_Location = "Location";

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectHeightStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service</param>
        public DetectHeightStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_DetectHeightStatement_DisplayName", "Code_DetectHeightStatement_Description")
        {
            // The category is translated once, in the constructor, so it holds the text of the
            // language active when the definition is built.
            Category = Translate("Code_StatementCategory_Motion");

            // Add input arguments to this statement (if any).
            // Input arguments must have unique identifiers within the statement.
            this.AddInputArgument<bool>(Argument_QuickMode, "Code_DetectHeightStatement_Argument_QuickMode", "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<double>(Argument_MaxSearchDistance, "Code_DetectHeightStatement_Argument_MaxSearchDistance", "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<double>(Argument_MaxForce, "Code_DetectHeightStatement_Argument_MaxForce", "Code_InputArgumentCategory_Operation", true);
            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_DetectHeightStatement_Argument_Location", "Code_InputArgumentCategory_Operation", true);
        }

        /// <inheritdoc />
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state,
            StatementInstance instance)
        {
            // The distance goes through the base formatting helper, while the location is read
            // directly. When no location is linked, location?.Name yields null, and string.Format
            // renders that placeholder as an empty string.
            string maxSearchDistance = FormatArgumentText(statementRegistry, state, instance, Argument_MaxSearchDistance);
            GplLocationLink location = instance.GetInputArgument<GplLocationLink>(Argument_Location);
            return string.Format(Translate("Code_DetectHeightStatement_Summary"), maxSearchDistance, location?.Name);
        }

        /// <inheritdoc />
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Claims both the height-detection and the auto-center resources, so anything
            // inspecting resources sees this statement as using both.
            return new Guid[] { Motion.Resources.DetectHeightResource.ResourceIdentifier, Motion.Resources.AutoCenterResource.ResourceIdentifier };
        }
    }
}
