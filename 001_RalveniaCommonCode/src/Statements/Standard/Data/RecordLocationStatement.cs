using System;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{
    /// <summary>
    ///     Stores a specific position into a location.
    /// </summary>
    public class RecordLocationStatement : Definition.StatementDefinitionBase
    {
        /// <summary>
        ///     This statement's unique name.
        /// </summary>
        public const String Statement_Identifier = "GPL_RecordLocation";

        /// <summary>
        ///     Id for "Location" argument.
        /// </summary>
        public const String Argument_Location = "Location";

        /// <summary>
        ///     Constructs a <see cref="RecordLocationStatement" />.
        /// </summary>
        /// <param name="languageService">Exposes an <see cref="Core.Language.ILanguageService" /> instance.</param>
        public RecordLocationStatement(Core.Language.ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_RecordLocationStatement_DisplayName",
                "Code_RecordLocationStatement_Description")
        {
            // The category is translated when the statement is built, so it follows the language
            // active at that moment.
            Category = Translate("Code_StatementCategory_Data");
            // The argument id here must match the literal "Location" read by
            // RecordLocationGenerator; renaming one without the other leaves the generator reading
            // nothing.
            AddInputArgument<DataTypes.Gpl.GplLocationLink>(Argument_Location, "Code_RecordLocationStatement_Argument_Location",
                true);
        }

        /// <summary>
        ///     Provides the largely English (with statement argument UPPERCASE name replacements provided in GPL syntax)
        ///     statement argument text. Provided string is strictly used for display purposes in the Sequence Editor.
        /// </summary>
        /// <param name="statementRegistry">Exposes an <see cref="Statements.Registry.IStatementRegistry" /> instance.</param>
        /// <param name="state">
        ///     Exposes an <see cref="Code.DataTypes.Sequence.States.ISequenceState" /> instance to which
        ///     <paramref name="instance" /> belongs. May be <see langword="null" /> under certain conditions.
        /// </param>
        /// <param name="instance">Exposes the <see cref="Statements.Instances.StatementInstance" /> of the statement.</param>
        /// <returns>The human readable statement text.</returns>
        public override String StatementArgumentText(Statements.Registry.IStatementRegistry statementRegistry,
            Code.DataTypes.Sequence.States.ISequenceState state, Statements.Instances.StatementInstance instance)
        {
            // A missing location argument falls back to translated placeholder text instead of
            // throwing, since the editor shows this text for statements not yet filled in.
            var locationName = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>(Argument_Location)?.Name
                               ?? Translate("Code_RecordLocationStatement_UndefinedLocation");
            // The translated format string must hold a {0} slot, which receives the location name
            // or the placeholder.
            return string.Format(Translate("Code_RecordLocationStatement_Record"), locationName);
        }
    }
}
