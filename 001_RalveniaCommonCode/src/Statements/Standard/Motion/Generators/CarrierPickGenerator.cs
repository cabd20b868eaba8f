/*
 * Turns a CarrierPick statement into one GPL line that calls Motion_CarrierPickPlace with False as
 * its first argument. Generate reads nine input arguments from the segment's statement instance
 * and joins them into the call text. The order they are written in differs from the order they are
 * read in.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Provides GPL code generation for the CarrierPick statement.
    /// </summary>
    public class CarrierPickGenerator : StatementGeneratorBase
    {
        public CarrierPickGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            // Location and Profile are link objects. Only their Name goes into the output, so the
            // generated call refers to them by name.
            var loc = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location");
            var profile = instance.GetInputArgument<DataTypes.Gpl.GplProfileLink>("Profile");
            var speed = GetArgumentValueType(instance, "CarrierSpeed");
            var worldZ = GetArgumentValueType(instance, "WorldZDistance");
            var toolZ = GetArgumentValueType(instance, "ToolZDistance");
            var horzComp = instance.GetInputArgument<Boolean>("UseHorizontalCompliance");
            var percentComp = GetArgumentValueType(instance, "CompliancePercent");
            var approachComp = GetArgumentValueType(instance, "ComplianceApproach");
            var payload = GetArgumentValueType(instance, "PayloadPercent");

            // The call text is positional: tool Z, world Z, location, profile, speed, the
            // horizontal-compliance flag, compliance percent, compliance approach, payload.
            // Reordering these pieces changes which value lands in which parameter.
            segment.Lines.Add("Motion_CarrierPickPlace(False, " + toolZ + ", " + worldZ + ", " + loc.Name + ", " + profile.Name + ", " + speed + ", " + 
                StringUtils.ToString(horzComp) + ", " + percentComp + ", " + approachComp + ", " + payload + ")");
        }
    }
}
