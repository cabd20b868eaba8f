using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_MoveRelative statement.
    /// </summary>
    public class MoveRelativeGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="MoveRelativeGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public MoveRelativeGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_MoveRelative statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The argument order below must match the script routine's parameter list.
            StatementInstance instance = segment.StatementInstance;

            // Define the mode argument
            MoveRelativeMode mode = instance.GetInputArgument<MoveRelativeMode>("Mode");
            // The mode is emitted as its integer enum value, so renumbering MoveRelativeMode
            // changes the generated code.
            string modeString = StringUtils.ToString((int) mode);

            // We always need a destination profile
            GplProfileLink profileLink = instance.GetInputArgument<GplProfileLink>("Profile");

            // We need a relative location only when shifting position-wise and the source is relative
            string relativeLocation = "Nothing";

            // Other modes emit the literal Nothing so the call keeps a fixed argument count.
            if(mode == MoveRelativeMode.RelativeToLocation)
            {
                relativeLocation = instance.GetInputArgument<GplLocationLink>("Location").Name;
            }

            // Handle waiting
            string waitMotionDone = GetArgumentValueType(instance, "WaitMotionDone");

            // Turn our input arguments into the string versions
            string[] argumentValues = new string[6];

            // Joint mode fills the six slots with joint values; all other modes use X, Y, Z, Yaw,
            // Pitch and Roll.
            if(mode == MoveRelativeMode.Joint)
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
            segment.Lines.Add("Motion_MoveRelative(" + modeString + ", " + profileLink.Name + ", " + relativeLocation + ", " + waitMotionDone + ", " + argumentValues[0] + ", " + argumentValues[1] + ", " + argumentValues[2] + ", " + argumentValues[3] + ", " + argumentValues[4] + ", " + argumentValues[5] + ")");
        }
    }
}
