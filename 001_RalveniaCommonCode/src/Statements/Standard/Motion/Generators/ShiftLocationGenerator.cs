using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_ShiftLocation statement.
    /// </summary>
    public class ShiftLocationGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="ShiftLocationGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public ShiftLocationGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_ShiftLocation statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The emitted line is positional, so the argument order below must match the script
            // routine's parameter order.
            StatementInstance instance = segment.StatementInstance;

            // Define the mode argument
            ShiftLocationMode mode = instance.GetInputArgument<ShiftLocationMode>("Mode");
            // The mode is passed to the script as its integer enum value, so reordering or
            // renumbering ShiftLocationMode changes the generated code.
            string modeString = StringUtils.ToString((int) mode);

            // We always need a shift location
            string shiftLocationName = instance.GetInputArgument<GplLocationLink>("ShiftLocation").Name;

            // We need a relative location only when shifting position-wise and the source is relative
            string relativeLocation = "Nothing";

            // In every other mode the literal Nothing is emitted in place of a location name,
            // keeping the argument count at six plus three.
            if(mode == ShiftLocationMode.RelativeToLocation)
            {
                relativeLocation = instance.GetInputArgument<GplLocationLink>("Location").Name;
            }

            // Turn our input arguments into the string versions
            string[] argumentValues = new string[6];

            // Joint mode sends six joint values; every other mode sends X, Y, Z, Yaw, Pitch and
            // Roll in the same six slots, so slot order must stay fixed.
            if(mode == ShiftLocationMode.Joint)
            {
                argumentValues[0] = GetArgumentValueType(instance, "Joint1");
                argumentValues[1] = GetArgumentValueType(instance, "Joint2");
                argumentValues[2] = GetArgumentValueType(instance, "Joint3");
                argumentValues[3] = GetArgumentValueType(instance, "Joint4");
                argumentValues[4] = GetArgumentValueType(instance, "Joint5");
                argumentValues[5] = GetArgumentValueType(instance, "Joint6");
            }
            else
            {
                argumentValues[0] = GetArgumentValueType(instance, "X");
                argumentValues[1] = GetArgumentValueType(instance, "Y");
                argumentValues[2] = GetArgumentValueType(instance, "Z");
                argumentValues[3] = GetArgumentValueType(instance, "Yaw");
                argumentValues[4] = GetArgumentValueType(instance, "Pitch");
                argumentValues[5] = GetArgumentValueType(instance, "Roll");
            }
            
            // Add the main line of code
            segment.Lines.Add("Motion_ShiftLocation(" + modeString + ", " + shiftLocationName + ", " + relativeLocation + ", " + argumentValues[0] + ", " + argumentValues[1] + ", " + argumentValues[2] + ", " + argumentValues[3] + ", " + argumentValues[4] + ", " + argumentValues[5] + ")");
        }
    }
}
