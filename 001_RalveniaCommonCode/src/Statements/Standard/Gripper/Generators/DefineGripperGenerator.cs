/*
 * Turns a DefineGripperStatement instance into a single call line: Gripper_DefineDigitalIO for a
 * digital I/O gripper, or Gripper_DefineServo for a servo gripper. Each argument value is fetched
 * as text through GetArgumentValueType using the statement's argument constants, and both calls
 * take the dwells. A gripper type with no case emits no line at all.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Generators
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Generation;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;

    public class DefineGripperGenerator : StatementGeneratorBase
    {
        public DefineGripperGenerator(ILanguageService languageService) 
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance statementInstance = segment.StatementInstance;

            //Set dwells
            string openDwell = this.GetArgumentValueType(statementInstance, DefineGripperStatement.Argument_OpenDwell);
            // Both dwells are read before the switch because both generated calls take them,
            // though in different positions.
            string closeDwell = this.GetArgumentValueType(statementInstance, DefineGripperStatement.Argument_CloseDwell);


            // Dispatches on the stored gripper type; only DigitalIO and Servo produce output.
            switch (statementInstance.GetInputArgument<GripperType>(DefineGripperStatement.Argument_GripperType))
            {
                case GripperType.DigitalIO:
                {
                    string openOutputSignal = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_OpenOutputSignal);
                    string openInputSignal = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_OpenInputSignal);
                    string closeOutputSignal = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_CloseOutputSignal);
                    string closeInputSignal = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_CloseInputSignal);
                    string timeout = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_Timeout);
                    string errorCode = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_ErrorCode);
                    // Parameter order is fixed by the called routine and differs from declaration
                    // order. It runs open output, open input, close output, close input, then
                    // timeout, error code, and the two dwells last. Reordering these
                    // interpolations changes which value the routine receives in each slot.
                    segment.Lines.Add(
                        $"Gripper_DefineDigitalIO({openOutputSignal}, {openInputSignal}, {closeOutputSignal}, {closeInputSignal}, {timeout}, {errorCode}, {openDwell}, {closeDwell})");
                    break;
                }

                case GripperType.Servo:
                    {
                    string jointNumber = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_JointNumber);
                    string openPosition = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_OpenPosition);
                    string closePosition = this.GetArgumentValueType(
                        statementInstance,
                        DefineGripperStatement.Argument_ClosePosition);
                    string useForce = this.GetArgumentValueType(
                            statementInstance,
                            DefineGripperStatement.Argument_UseForce);
                    string forceValue = this.GetArgumentValueType(
                            statementInstance,
                            DefineGripperStatement.Argument_ForceValue);
                    string forceThreshold = this.GetArgumentValueType(
                            statementInstance,
                            DefineGripperStatement.Argument_TorqueThreshold);
                    string minimumSoftStopAdjustment = this.GetArgumentValueType(statementInstance,
                        DefineGripperStatement.Argument_MinimumSoftStopAdjustment);
                    // The profile is read as a link object and its Name is written directly,
                    // instead of being formatted through GetArgumentValueType like the other
                    // arguments. DefineGripperValidator checks this reference for servo grippers.
                    var profile = statementInstance.GetInputArgument<GplProfileLink>(DefineGripperStatement.Argument_Profile);
                    
                    string forceErrorCode = this.GetArgumentValueType(statementInstance,
                            DefineGripperStatement.Argument_ForceErrorCode);
                    // The order here is joint, open and close positions, profile, the two dwells,
                    // UseForce, then the force error code before force value, torque threshold and
                    // soft-stop adjustment, which differs from the declaration order. The force
                    // values are written even when UseForce is false, because visibility does not
                    // affect generation.
                    segment.Lines.Add(
                        $"Gripper_DefineServo({jointNumber}, {openPosition}, {closePosition}, {profile.Name}, {openDwell}, {closeDwell}, {useForce}, {forceErrorCode}, {forceValue}, {forceThreshold}, {minimumSoftStopAdjustment})");
                     break;
                    }
            }
        }
    }
}
