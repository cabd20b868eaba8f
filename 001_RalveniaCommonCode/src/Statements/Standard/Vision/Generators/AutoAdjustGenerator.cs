/*
 * Emits the GPL lines for one auto-adjust vision statement. Generate reads three input values and
 * an acquisition tool link from the statement instance, then registers four placeholder variables
 * bound to the statement's output arguments. It declares them as Double and writes one
 * Vision_AutoAdjust call that passes the inputs followed by the placeholders. The declarations are
 * added before the call, so the variables exist when the call line runs.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
    using Generation;
    using Instances;
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Core.Language;
    using System;
    using Definition;

    public class AutoAdjustGenerator : StatementGeneratorBase
    {
        public AutoAdjustGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            // The text from GetArgumentValueType goes into the call unquoted. If it yields 1, 0.5
            // and 0.3, the call starts Vision_AutoAdjust(1, 0.5, 0.3, and so on.
            var cameraNumberValue = GetArgumentValueType(statement, nameof(Data.AutoAdjust.CameraNumber));
            var gainThresholdvalue = GetArgumentValueType(statement, nameof(Data.AutoAdjust.GainThreshold));
            var contrastThresholdValue = GetArgumentValueType(statement, nameof(Data.AutoAdjust.ContrastThreshold));

            var acquisitionTool = statement.GetInputArgument<VisionToolLink>(nameof(Data.AutoAdjust.AcquisitionTool));

            var whiteLevelVariable = @"@WHITE_LEVEL@";
            var argument = statement.FindOutputArgument(nameof(Data.AutoAdjust.WhiteLevel));
            // Each placeholder is registered with AddVariable together with the output argument's
            // Identifier wrapped as ^{...}^. FindOutputArgument must find the argument, because
            // Identifier is read from its result directly.
            segment.AddVariable(whiteLevelVariable, @"whiteLevel", @"^{" + argument.Identifier + "}^");

            var blackLevelVariable = @"@BLACK_LEVEL@";
            argument = statement.FindOutputArgument(nameof(Data.AutoAdjust.BlackLevel));
            segment.AddVariable(blackLevelVariable, @"blackLevel", @"^{" + argument.Identifier + "}^");

            var intensityVariable = @"@INTENSITY@";
            argument = statement.FindOutputArgument(nameof(Data.AutoAdjust.Intensity));
            segment.AddVariable(intensityVariable, @"intensity", @"^{" + argument.Identifier + "}^");

            var sharpnessVariable = @"@SHARPNESS@";
            argument = statement.FindOutputArgument(nameof(Data.AutoAdjust.Sharpness));
            segment.AddVariable(sharpnessVariable, @"sharpness", @"^{" + argument.Identifier + "}^");

            segment.Lines.Add("Dim " + whiteLevelVariable + " As Double");
            segment.Lines.Add("Dim " + blackLevelVariable + " As Double");
            segment.Lines.Add("Dim " + intensityVariable + " As Double");
            segment.Lines.Add("Dim " + sharpnessVariable + " As Double");

            // Only the tool's Name is passed, inside double quotes. The outputs follow the inputs
            // in the order white level, black level, intensity, sharpness, matching the Dim lines
            // above.
            segment.Lines.Add($"Vision_AutoAdjust({cameraNumberValue}, {gainThresholdvalue}, {contrastThresholdValue}, \"{acquisitionTool.Name}\", {whiteLevelVariable}, {blackLevelVariable}, {intensityVariable}, {sharpnessVariable})");
        }
    }
}
