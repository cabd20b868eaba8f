/*
 * Defines the statement that configures a gripper as either a digital I/O gripper or a servo
 * gripper. Its many inputs are grouped into configuration, operation and force categories.
 * IsInputArgumentVisible shows only the inputs that match the chosen GripperType and, for servos,
 * the UseForce flag. GetResources picks the resource set from the same GripperType. The static
 * InitializationResources list lets GripperStatement check that a gripper definition resource is
 * present before open and close statements pass their resource check. DefineGripperGenerator and
 * DefineGripperValidator read the same argument constants.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;

namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Statements.Definition.Inputs;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;
    using System;
    using System.Collections.Generic;

    public class DefineGripperStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_DefineGripper";

        /// <summary>
        /// Argument identifiers are the keys that instances, the generator and the validator use to
        /// look up values. The string, not the constant name, is what gets matched.
        /// </summary>
        public const string Argument_GripperType = "GripperType";

        public const string Argument_OpenDwell = "OpenDwell";

        public const string Argument_CloseDwell = "CloseDwell";

        public const string Argument_OpenOutputSignal = "OpenOutputSignal";

        public const string Argument_CloseOutputSignal = "CloseOutputSignal";

        public const string Argument_OpenInputSignal = "OpenInputSignal";

        public const string Argument_CloseInputSignal = "CloseInputSignal";

        public const string Argument_Timeout = "Timeout";

        public const string Argument_ErrorCode = "ErrorCode";

        public const string Argument_JointNumber = "JointNumber";

        public const string Argument_OpenPosition = "OpenPosition";

        public const string Argument_ClosePosition = "ClosePosition";

        public const string Argument_Profile = "Profile";

        public const string Argument_UseForce = "UseForce";

        /// <summary>
        /// The constant name and its string differ, and lookups use 'CloseForce'. The constant can
        /// be renamed without affecting lookups, while editing the string changes the key itself.
        /// </summary>
        public const string Argument_ForceValue = "CloseForce";

        public const string Argument_TorqueThreshold = "TorqueThreshold";

        public const string Argument_MinimumSoftStopAdjustment = "MinimumSoftStopAdjustment";

        public const string Argument_ForceErrorCode = "ForceErrorCode";


        public DefineGripperStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_DefineGripperStatement_DisplayName",
                "Code_DefineGripperStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            this.Version = 3;

            // The gripper type and the two dwells are the configuration inputs, and they are the
            // only ones shown whatever type is chosen.
            this.AddInputArgument<GripperType>(
                Argument_GripperType,
                "Code_DefineGripperStatement_Argument_GripperType",
                "Code_InputArgumentCategory_Configuration",
                true);
            this.AddInputArgument<int>(
                Argument_OpenDwell,
                "Code_DefineGripperStatement_Argument_OpenDwell",
                "Code_InputArgumentCategory_Configuration",
                true);
            this.AddInputArgument<int>(
                Argument_CloseDwell,
                "Code_DefineGripperStatement_Argument_CloseDwell",
                "Code_InputArgumentCategory_Configuration",
                true);
            // The four signal inputs are plain integers. EditContext marks the open and close
            // outputs as 'OutputSignal' and the open and close inputs as 'InputSignal', which is
            // the only difference in how the four are declared.
            var openOutputSignal = this.AddInputArgument<int>(
                Argument_OpenOutputSignal,
                "Code_DefineGripperStatement_Argument_OpenOutputSignal",
                "Code_InputArgumentCategory_Operation");
            openOutputSignal.EditContext = "OutputSignal";
            var closeOutputSignal = this.AddInputArgument<int>(
                Argument_CloseOutputSignal,
                "Code_DefineGripperStatement_Argument_CloseOutputSignal",
                "Code_InputArgumentCategory_Operation");
            closeOutputSignal.EditContext = "OutputSignal";
            var openInputSignal = this.AddInputArgument<int>(
                Argument_OpenInputSignal,
                "Code_DefineGripperStatement_Argument_OpenInputSignal",
                "Code_InputArgumentCategory_Operation");
            openInputSignal.EditContext = "InputSignal";
            var closeInputSignal = this.AddInputArgument<int>(
                Argument_CloseInputSignal,
                "Code_DefineGripperStatement_Argument_CloseInputSignal",
                "Code_InputArgumentCategory_Operation");
            closeInputSignal.EditContext = "InputSignal";
            // Timeout and ErrorCode belong to the digital I/O setup, and JointNumber through
            // Profile to the servo setup; the visibility switch below uses the same split.
            this.AddInputArgument<int>(
                Argument_Timeout,
                "Code_DefineGripperStatement_Argument_Timeout",
                "Code_InputArgumentCategory_Operation");
            this.AddInputArgument<int>(
                Argument_ErrorCode,
                "Code_DefineGripperStatement_Argument_ErrorCode",
                "Code_InputArgumentCategory_Operation");
            this.AddInputArgument<int>(
                Argument_JointNumber,
                "Code_DefineGripperStatement_Argument_JointNumber",
                "Code_InputArgumentCategory_Operation");
            this.AddInputArgument<double>(
                Argument_OpenPosition,
                "Code_DefineGripperStatement_Argument_OpenPosition",
                "Code_InputArgumentCategory_Operation");
            this.AddInputArgument<double>(
                Argument_ClosePosition,
                "Code_DefineGripperStatement_Argument_ClosePosition",
                "Code_InputArgumentCategory_Operation");
            this.AddInputArgument<GplProfileLink>(
                Argument_Profile,
                "Code_DefineGripperStatement_Argument_Profile",
                "Code_InputArgumentCategory_Operation");
            // UseForce is shown for any servo gripper. When it is true, it reveals the four
            // force-category inputs declared after it.
            this.AddInputArgument<bool>(
                Argument_UseForce,
                "Code_DefineGripperStatement_Argument_UseForce",
                "Code_InputArgumentCategory_Force");
            this.AddInputArgument<double>(
                Argument_MinimumSoftStopAdjustment,
                "Code_DefineGripperStatement_Argument_MinimumSoftStopAdjustment",
                "Code_InputArgumentCategory_Force");
            this.AddInputArgument<double>(
                Argument_ForceValue,
                "Code_DefineGripperStatement_Argument_ForceValue",
                "Code_InputArgumentCategory_Force");
            this.AddInputArgument<double>(
                Argument_TorqueThreshold,
                "Code_DefineGripperStatement_Argument_TorqueThreshold",
                "Code_InputArgumentCategory_Force");
            this.AddInputArgument<int>(
                Argument_ForceErrorCode,
                "Code_DefineGripperStatement_Argument_ForceErrorCode",
                "Code_InputArgumentCategory_Force",
                true);
        }


        /// <summary>
        /// Decides, per argument, whether the editor shows it for this instance. The type and the
        /// dwells return true at once, before any instance value is read. Every other argument
        /// depends on GripperType and UseForce, and a type other than DigitalIO or Servo shows none
        /// of them.
        /// </summary>
        public override bool IsInputArgumentVisible(
            string argumentIdentifier,
            StatementInstance instance)
        {
            //Inital Gripper types and Dwell
            if (argumentIdentifier == Argument_GripperType ||
                argumentIdentifier == Argument_OpenDwell ||
                argumentIdentifier == Argument_CloseDwell)
            {
                return true;
            }

            // Starts hidden, so an argument not matched by the switch, or a gripper type without a
            // case, stays hidden.
            bool visible = false;
            GripperType gripperType = instance.GetInputArgument<GripperType>(Argument_GripperType);
            // UseForce is read for every type but only consulted in the Servo case, so a true
            // value left on a DigitalIO gripper changes nothing.
            bool useForce = instance.GetInputArgument<bool>(Argument_UseForce);
            switch (gripperType)
            {
                case GripperType.DigitalIO:
                    visible =
                        argumentIdentifier == Argument_OpenOutputSignal ||
                        argumentIdentifier == Argument_OpenInputSignal ||
                        argumentIdentifier == Argument_CloseOutputSignal ||
                        argumentIdentifier == Argument_CloseInputSignal ||
                        argumentIdentifier == Argument_Timeout ||
                        argumentIdentifier == Argument_ErrorCode;
                    break;

                case GripperType.Servo:
                    visible =
                        argumentIdentifier == Argument_JointNumber ||
                        argumentIdentifier == Argument_OpenPosition ||
                        argumentIdentifier == Argument_ClosePosition ||
                        argumentIdentifier == Argument_Profile ||
                        argumentIdentifier == Argument_UseForce;
                    // The !visible guard keeps the first five servo arguments visible: without it,
                    // JointNumber would be re-tested against the force list and turn false. For
                    // example, a Servo gripper with UseForce true asking about TorqueThreshold
                    // gets false from the first test, then true here. With UseForce false, it
                    // stays false.
                    if (useForce && !visible)
                    {
                        visible =
                            argumentIdentifier == Argument_MinimumSoftStopAdjustment ||
                            argumentIdentifier == Argument_ForceValue ||
                            argumentIdentifier == Argument_TorqueThreshold ||
                            argumentIdentifier == Argument_ForceErrorCode;
                    }
                    break;
            }

            return visible;
        }
        public override string StatementArgumentText(IStatementRegistry statementRegistry, DataTypes.Sequence.States.ISequenceState state, StatementInstance instance)
        {
            // The summary is the translated name of the gripper type, and the key is built from
            // the enum name, so Servo looks up 'Enum_GripperType_Servo'. An enum value with no
            // name would produce a key made of its number.
            GripperType gripperType = instance.GetInputArgument<GripperType>(Argument_GripperType);
            return Translate($"Enum_GripperType_{gripperType}");
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            GripperType gripperType = instance.GetInputArgument<GripperType>(Argument_GripperType);

            // The variables resource is added for every gripper type, followed by one
            // type-specific resource. DigitalIO and Servo each yield two identifiers, and any
            // other type yields only the variables one.
            List<Guid> guids = new List<Guid>();
            guids.Add(GripperVariablesResource.ResourceIdentifier);
            switch (gripperType)
            {
                case GripperType.DigitalIO:
                    guids.Add(DioGripperResource.ResourceIdentifier);
                    break;

                case GripperType.Servo:
                    guids.Add(ServoGripperResource.ResourceIdentifier);
                    break;
            }

            return guids.ToArray();
        }

        /// <summary>
        /// Lists the type-specific resources that count as a gripper definition.
        /// GripperStatement.CheckMissingResources passes when any of a sequence's resources appears
        /// here. The variables resource is not in the list, so it alone does not satisfy that
        /// check.
        /// </summary>
        public static Guid[] InitializationResources = new[]
                                                           {
                                                               DioGripperResource.ResourceIdentifier,
                                                               ServoGripperResource.ResourceIdentifier
                                                           };
    }
}
