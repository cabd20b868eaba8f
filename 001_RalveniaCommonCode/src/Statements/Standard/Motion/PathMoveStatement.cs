/*
 * Defines a motion statement that moves along a path toward a location using a profile. The
 * constructor registers three link arguments, and StatementArgumentText names the path and
 * location with translated fallbacks. GetResources reports the single path-move resource.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Statement for Path Move Statement Definition
    /// </summary>
    public class PathMoveStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_PathMove";

        // Argument identifiers must be unique for this statement alone
        public const string Argument_Location = "Location";
        public const string Argument_Profile = "Profile";
        public const string Argument_Path = "Path";

        /// <summary>
        /// Initializes a new instance of the <see cref="PathMoveStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service</param>
        public PathMoveStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_PathMoveStatement_DisplayName",
                 "Code_PathMoveStatement_Description")
        {
            // Translated once at construction, so the category text follows the language active at
            // that moment.
            Category = Translate("Code_StatementCategory_Motion");

            // Add input arguments to this statement (if any).
            // Input arguments must have unique identifiers within the statement.
            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_PathMoveStatement_Argument_Location", "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<GplProfileLink>(Argument_Profile, "Code_PathMoveStatement_Argument_Profile", "Code_InputArgumentCategory_Configuration", true);
            // The profile is registered here but the summary below does not read it; only the
            // location and path appear there.
            this.AddInputArgument<GplPathLink>(Argument_Path, "Code_PathMoveStatement_Argument_Path", "Code_InputArgumentCategory_Configuration", true);
        }

        /// <inheritdoc />
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state,
            StatementInstance instance)
        {
            // An unlinked location and a link whose name is null both fall back to the translated
            // placeholder, so the summary shows that text instead of a blank.
            string locationName = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_PathMoveStatement_UndefinedLocation");
            string pathName = instance.GetInputArgument<GplPathLink>(Argument_Path)?.Name ?? Translate("Code_PathMoveStatement_UndefinedPath");            
            // The template receives the path as its first value and the location as its second.
            // For path P1 and location L1, P1 fills placeholder {0} and L1 fills {1}.
            return string.Format(Translate("Code_PathMoveStatement_AlongPath"), pathName, locationName);
        }

        /// <inheritdoc />
        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { Motion.Resources.PathMoveResource.ResourceIdentifier };
        }        
    }
}
