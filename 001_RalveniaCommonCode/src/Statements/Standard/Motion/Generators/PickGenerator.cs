using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_Pick statement.
    /// </summary>
    public class PickGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="PickGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public PickGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_Pick statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The emitted call shares its routine with Place; only the leading False marks this as
            // a pick.
            StatementInstance instance = segment.StatementInstance;

            // Arguments that are used in all modes
            MoveApproachMode approachMode = instance.GetInputArgument<MoveApproachMode>("ApproachMode");
            GplLocationLink locationLink = instance.GetInputArgument<GplLocationLink>("Location");
            GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>("Profile");

            // Optional "extras" arguments
            string height = GetArgumentValueType(instance, "Height");

            // Get simple values
            string approachModeString = StringUtils.ToString((int)approachMode);
            // The compliance and payload values are inserted as already formatted argument text,
            // in the order the routine expects.
            bool hc = instance.GetInputArgument<bool>("UseHorizontalCompliance");
            string cp = GetArgumentValueType(instance, "CompliancePercent");
            string ca = GetArgumentValueType(instance, "ComplianceApproach");
            string pp = GetArgumentValueType(instance, "PayloadPercent");

            // Add the main line of code
            segment.Lines.Add("Motion_PickPlace(False, " + height + ", " + approachModeString + ", " + locationLink.Name + ", " + profileLink.Name + ", " + StringUtils.ToString(hc) + ", " + cp + ", " + ca + ", " + pp + ")");
        }
    }
}
