/*
 * Emits one GPL Motion_SetLocation call that writes a value into one component of a location. Mode
 * and index are chosen as in ExtractComponentGenerator, using the same ExtractComponentMode and
 * ExtractComponentCartesianMode enums. The Value argument goes last.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class SetComponentGenerator : StatementGeneratorBase
    {
        public SetComponentGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var mode = instance.GetInputArgument<ExtractComponentMode>("Mode");
            var modeStr = StringUtils.ToString((int)mode);

            var location = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location");

            var value = GetArgumentValueType(instance, "Value");

            // For a mode other than Cartesian or Joint, idx stays empty. The index slot in the
            // emitted call is then blank between two commas.
            String idx = "";
            switch (mode)
            {
                case ExtractComponentMode.Cartesian:
                    idx = StringUtils.ToString((int)instance.GetInputArgument<ExtractComponentCartesianMode>("CartesianMode"));
                    break;
                case ExtractComponentMode.Joint:
                    idx = GetArgumentValueType(instance, "JointIndex");
                    break;
            }

            segment.Lines.Add("Motion_SetLocation(" + location.Name + ", " + modeStr + ", " + idx + ", " + value + ")");
        }
    }
}
