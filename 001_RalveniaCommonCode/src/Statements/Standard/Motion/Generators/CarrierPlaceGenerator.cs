/*
 * Turns a CarrierPlace statement into one GPL call to Motion_CarrierPickPlace. It reads the same
 * nine input arguments as the pick generator and writes them in the same order. The only
 * difference in output is True instead of False as the first argument.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class CarrierPlaceGenerator : StatementGeneratorBase
    {
        public CarrierPlaceGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var loc = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location");
            var profile = instance.GetInputArgument<DataTypes.Gpl.GplProfileLink>("Profile");
            var speed = GetArgumentValueType(instance, "CarrierSpeed");
            var worldZ = GetArgumentValueType(instance, "WorldZDistance");
            var toolZ = GetArgumentValueType(instance, "ToolZDistance");
            var horzComp = instance.GetInputArgument<Boolean>("UseHorizontalCompliance");
            var percentComp = GetArgumentValueType(instance, "CompliancePercent");
            var approachComp = GetArgumentValueType(instance, "ComplianceApproach");
            var payload = GetArgumentValueType(instance, "PayloadPercent");

            // Keep this argument list in step with CarrierPickGenerator, since both emit the same
            // call and differ only in the leading True or False.
            segment.Lines.Add("Motion_CarrierPickPlace(True, " + toolZ + ", " + worldZ + ", " + loc.Name + ", " + profile.Name + ", " + speed + ", " +
                StringUtils.ToString(horzComp) + ", " + percentComp + ", " + approachComp + ", " + payload + ")");
        }
    }
}
