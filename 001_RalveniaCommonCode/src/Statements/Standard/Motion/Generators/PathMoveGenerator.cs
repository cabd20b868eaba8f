using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_PathMove statement.
    /// </summary>
    public class PathMoveGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="PathMoveGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public PathMoveGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_PathMove statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // All three arguments are links, so only their names are emitted; the path comes first
            // in the call, ahead of location and profile.
            StatementInstance instance = segment.StatementInstance;

            // Arguments that are used in all modes
            GplLocationLink locationLink = instance.GetInputArgument<GplLocationLink>("Location");
            GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>("Profile");
            GplPathLink pathLink = instance.GetInputArgument<GplPathLink>("Path");

            // Add the main line of code
            segment.Lines.Add("Motion_PathMove(" + pathLink.Name + ", " + locationLink.Name + ", " + profileLink.Name + ")");

        }
    }
}
