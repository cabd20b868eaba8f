/*
 * Emits GPL that declares a new Double variable tied to the statement's Value output. The variable
 * is assigned one component of a location read through Motion_ExtractLocation. The mode's integer
 * value and an index chosen by mode are passed after the location name.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class ExtractComponentGenerator : StatementGeneratorBase
    {
        public ExtractComponentGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var mode = instance.GetInputArgument<ExtractComponentMode>("Mode");
            var modeStr = StringUtils.ToString((int)mode);

            var location = instance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location");

            // Cartesian mode uses the integer of the CartesianMode enum, and Joint mode uses the
            // JointIndex argument text. Any other mode leaves idx empty, so the emitted call ends
            // with a comma followed directly by the closing parenthesis.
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

            // The generated lines use this token instead of a final name. AddVariable registers it
            // with the base name locValue and a binding built from the output argument's
            // identifier, so the token text must match in the registration and in both lines.
            const string locValueVar = "@LOCATION_VALUE@";
            var outputArg = instance.FindOutputArgument("Value");
            segment.AddVariable(locValueVar, "locValue", "^{" + outputArg.Identifier + "}^");

            segment.Lines.Add("Dim " + locValueVar + " As Double");
            segment.Lines.Add(locValueVar + " = Motion_ExtractLocation(" + location.Name + ", " + modeStr + ", " + idx + ")");
        }
    }
}
