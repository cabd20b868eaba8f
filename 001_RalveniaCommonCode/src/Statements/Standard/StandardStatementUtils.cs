/*
 * Fills a registry supplied by the caller with the standard statement set and its supporting
 * resources, and exposes four string keys for editor contexts. Initialize makes one generic
 * RegisterStatement call per statement type, then one RegisterResource call per resource type.
 * Each statement call passes its statement type and generator type, and may also pass a validator
 * and an argument initializer, all as type arguments. The class keeps no state of its own, and all
 * its effects land in the registry passed in, so a second Initialize on the same registry repeats
 * every call against it. The constants do not depend on Initialize and can be read at any time.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators;
using Ralvenia.Common.Code.Statements.Standard.Conditionals.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Conditionals.Validators;
using Ralvenia.Common.Code.Statements.Standard.Data;
using Ralvenia.Common.Code.Statements.Standard.Data.Generators;
using Ralvenia.Common.Code.Statements.Standard.Data.Resources;
using Ralvenia.Common.Code.Statements.Standard.Data.Validators;
using Ralvenia.Common.Code.Statements.Standard.Force;
using Ralvenia.Common.Code.Statements.Standard.Force.Generators;
using Ralvenia.Common.Code.Statements.Standard.Force.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Code.Statements.Standard.Force.Validators;
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Generators;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Validators;
using Ralvenia.Common.Code.Statements.Standard.IO;
using Ralvenia.Common.Code.Statements.Standard.IO.Generators;
using Ralvenia.Common.Code.Statements.Standard.IO.Initializers;
using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
using Ralvenia.Common.Code.Statements.Standard.Modbus;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Generators;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Modbus.Resources;
using Ralvenia.Common.Code.Statements.Standard.MessageServer;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Initializers;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Validators;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Ralvenia.Common.Code.Statements.Standard.Motion.Generators;
using Ralvenia.Common.Code.Statements.Standard.Motion.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Code.Statements.Standard.Motion.Validators;
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Code.Statements.Standard.Vision.Generators;
using Ralvenia.Common.Code.Statements.Standard.Vision.Initializers;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Code.Statements.Standard.Vision.Validators;
using Ralvenia.Common.Code.Statements.Standard.General;
using Ralvenia.Common.Code.Statements.Standard.General.Initializers;
using Ralvenia.Common.Code.Statements.Standard.General.Resources;
using Ralvenia.Common.Code.Statements.Standard.General.Generators;
using Ralvenia.Common.Code.Statements.Standard.General.Validators;

namespace Ralvenia.Common.Code.Statements.Standard
{
	/// <summary>
	/// Static, so it cannot be instantiated; callers reach it only through Initialize and the
	/// public constants below.
	/// </summary>
	public static class StandardStatementUtils
	{
		#region Public Methods

		/// <summary>
		/// The statement calls come in four type-argument shapes: two (statement, generator), three
		/// (adding a validator), and four (adding an argument initializer, with a validator always
		/// before it). Each role is fixed by its position in the list. Nothing here checks the
		/// registry for null, so a null argument throws a NullReferenceException on the first
		/// registration call.
		/// </summary>
		public static void Initialize(IStatementRegistry statementRegistry)
		{
			//Add input/output statements
			statementRegistry.RegisterStatement<SignalStatement, SignalGenerator, StatementValidatorBase, SignalArgumentInitializer>();
			// Statements that need an argument initializer but have no validator of their own pass
			// StatementValidatorBase in the third position. C# generic type arguments are
			// positional, so the fourth slot cannot be filled while the third is left out.
			statementRegistry.RegisterStatement<ReadSignalStatement, ReadSignalGenerator, StatementValidatorBase, ReadSignalArgumentInitializer>();
			statementRegistry.RegisterStatement<WaitSignalStatement, WaitSignalGenerator, StatementValidatorBase, WaitSignalArgumentInitializer>();

			//Add control statements
			statementRegistry.RegisterStatement<MoveStatement, MoveGenerator, StatementValidatorBase, MoveArgumentInitializer>();
			// Entries in this block do not all share one shape: some pass only a generator, some a
			// dedicated validator, and some the base validator plus an initializer. When adding a
			// statement, pick the call shape from the roles it needs rather than copying a
			// neighbour.
			statementRegistry.RegisterStatement<MoveTriggerStatement, MoveTriggerGenerator, StatementValidatorBase, MoveTriggerArgumentInitializer>();
			statementRegistry.RegisterStatement<MoveAxisStatement, MoveAxisGenerator, StatementValidatorBase, MoveAxisArgumentInitializer>();
			// Three type arguments with StatementValidatorBase and no initializer, so
			// PathMoveStatement takes the base validator through the three-argument form, unlike
			// the entries just above that also pass an initializer.
			statementRegistry.RegisterStatement<PathMoveStatement, PathMoveGenerator, StatementValidatorBase>();
			statementRegistry.RegisterStatement<InitializeControlStatement, InitializeControlGenerator, StatementValidatorBase, InitializeControlArgumentInitializer>();
			// Full four-argument shape: a dedicated validator in the third slot and an argument
			// initializer in the fourth, in place of the base validator used by the neighbouring
			// move entries.
			statementRegistry.RegisterStatement<MoveRelativeStatement, MoveRelativeGenerator, MoveRelativeValidator, MoveRelativeArgumentInitializer>();
			// Dedicated validator without an initializer, which is the three-argument shape. An
			// initializer could only be added by also keeping this validator in the third
			// position.
			statementRegistry.RegisterStatement<ShiftLocationStatement, ShiftLocationGenerator, ShiftLocationValidator>();
			// Only two type arguments, so no validator or initializer type is named for
			// GripperStatement on this line.
			statementRegistry.RegisterStatement<GripperStatement, GripperGenerator>();
			statementRegistry.RegisterStatement<PalletIndexStatement, PalletIndexGenerator, StatementValidatorBase, PalletIndexArgumentInitializer>();
			statementRegistry.RegisterStatement<CallStatement, CallGenerator>();
			statementRegistry.RegisterStatement<CommentStatement, CommentGenerator>();
			statementRegistry.RegisterStatement<ForStatement, ForGenerator, StatementValidatorBase, ForArgumentInitializer>();
			statementRegistry.RegisterStatement<EndStatement, EndGenerator>();
			// IfStatement, WhileStatement and CaseStatement each name their own validator in the
			// third slot. SelectStatement and ElseStatement, two lines further down, use the
			// two-argument shape.
			statementRegistry.RegisterStatement<IfStatement, IfGenerator, IfValidator>();
			statementRegistry.RegisterStatement<WhileStatement, WhileGenerator, WhileValidator>();
			statementRegistry.RegisterStatement<CaseStatement, CaseGenerator, CaseValidator>();
			statementRegistry.RegisterStatement<SelectStatement, SelectGenerator>();
			statementRegistry.RegisterStatement<ElseStatement, ElseGenerator>();
			statementRegistry.RegisterStatement<SetToolStatement, SetToolGenerator, SetToolValidator>();
			statementRegistry.RegisterStatement<CheckGripperStatement, CheckGripperGenerator>();
			statementRegistry.RegisterStatement<LocateStatement, LocateGenerator, StatementValidatorBase, LocateArgumentInitializer>();
			// The vision location entries here and on the next two lines name both a dedicated
			// validator and an initializer. Removing either one would mean switching to a shorter
			// shape, or putting StatementValidatorBase in the third slot.
			statementRegistry.RegisterStatement<GetVisionLocationStatement, GetVisionLocationGenerator, GetVisionLocationValidator, GetVisionLocationArgumentInitializer>();
			statementRegistry.RegisterStatement<GetStereoLocationStatement, GetStereoLocationGenerator, GetStereoLocationValidator, GetStereoLocationArgumentInitializer>();
			statementRegistry.RegisterStatement<FocusFiducialStatement, FocusFiducialGenerator, FocusFiducialValidator, FocusFiducialArgumentInitializer>();
			statementRegistry.RegisterStatement<LoadLocationStatement, LoadLocationGenerator, LoadLocationValidator>();
			statementRegistry.RegisterStatement<SaveLocationStatement, SaveLocationGenerator, SaveLocationValidator>();
			statementRegistry.RegisterStatement<RecordLocationStatement, RecordLocationGenerator>();
			statementRegistry.RegisterStatement<RetractZStatement, RetractZGenerator, StatementValidatorBase, RetractZArgumentInitializer>();
			statementRegistry.RegisterStatement<TaskControlStatement, TaskControlGenerator, TaskControlValidator>();
			statementRegistry.RegisterStatement<DelayStatement, DelayGenerator>();
			statementRegistry.RegisterStatement<ReadTaskStateStatement, ReadTaskStateGenerator>();
			statementRegistry.RegisterStatement<SetPowerStatement, SetPowerGenerator>();
			statementRegistry.RegisterStatement<GetPowerStatement, GetPowerGenerator>();
			statementRegistry.RegisterStatement<SetPayloadStatement, SetPayloadGenerator>();
			statementRegistry.RegisterStatement<DefineGripperStatement, DefineGripperGenerator, DefineGripperValidator, DefineGripperArgumentInitializer>();
			statementRegistry.RegisterStatement<CheckFileStatement, CheckFileGenerator, CheckFileValidator>();
			// The pick and place entries, including the carrier variants, all follow one pattern:
			// the base validator plus a statement-specific argument initializer.
			statementRegistry.RegisterStatement<PickStatement, PickGenerator, StatementValidatorBase, PickArgumentInitializer>();
			statementRegistry.RegisterStatement<PlaceStatement, PlaceGenerator, StatementValidatorBase, PlaceArgumentInitializer>();
			statementRegistry.RegisterStatement<CarrierPickStatement, CarrierPickGenerator, StatementValidatorBase, CarrierPickArgumentInitializer>();
			statementRegistry.RegisterStatement<CarrierPlaceStatement, CarrierPlaceGenerator, StatementValidatorBase, CarrierPlaceArgumentInitializer>();
			statementRegistry.RegisterStatement<CaptureNumericVariableStatement, CaptureNumericVariableGenerator>();
			statementRegistry.RegisterStatement<InitializeNumericVariableStatement, InitializeNumericVariableGenerator>();
			statementRegistry.RegisterStatement<ReportErrorStatement, ReportErrorGenerator, ReportErrorValidator, ReportErrorArgumentInitializer>();
			statementRegistry.RegisterStatement<GenerateErrorStatement, GenerateErrorGenerator, StatementValidatorBase, GenerateErrorArgumentInitializer>();
			statementRegistry.RegisterStatement<PalletStatusStatement, PalletStatusGenerator>();
			statementRegistry.RegisterStatement<CalculateFrameStatement, CalculateFrameGenerator, CalculateFrameValidator>();
			statementRegistry.RegisterStatement<LoadVisionProjectStatement, LoadVisionProjectGenerator, LoadVisionProjectValidator>();
			statementRegistry.RegisterStatement<ClassifyCheckStatement, ClassifyCheckGenerator, StatementValidatorBase, ClassifyCheckArgumentInitializer>();
			statementRegistry.RegisterStatement<DetectHeightStatement, DetectHeightGenerator, StatementValidatorBase, DetectHeightArgumentInitializer>();
			statementRegistry.RegisterStatement<ReadBarcodeStatement, ReadBarcodeGenerator, StatementValidatorBase, ReadBarcodeArgumentInitializer>();
			statementRegistry.RegisterStatement<ExtractComponentStatement, ExtractComponentGenerator>();
			statementRegistry.RegisterStatement<SetComponentStatement, SetComponentGenerator>();
			// Both array statements name dedicated validators but no initializer, so they use the
			// three-argument form.
			statementRegistry.RegisterStatement<ArraySizeStatement, ArraySizeGenerator, ArraySizeValidator>();
			statementRegistry.RegisterStatement<ArrayCopyStatement, ArrayCopyGenerator, ArrayCopyValidator>();
			statementRegistry.RegisterStatement<ReadSystemSpeedStatement, ReadSystemSpeedGenerator>();
			statementRegistry.RegisterStatement<SetSystemSpeedStatement, SetSystemSpeedGenerator, StatementValidatorBase, SetSystemSpeedArgumentInitializer>();
			// The Modbus entries pass initializer types named with an Initializer suffix rather
			// than ArgumentInitializer. They still sit in the fourth position like every other
			// initializer, so the position assigns their role, not the name.
			statementRegistry.RegisterStatement<ModbusClientStatusStatement, ModbusClientStatusGenerator, StatementValidatorBase, ModbusClientStatusInitializer>();
			statementRegistry.RegisterStatement<ModbusReadStatement, ModbusReadGenerator, StatementValidatorBase, ModbusReadInitializer>();
			statementRegistry.RegisterStatement<ModbusSetStatement, ModbusSetGenerator, StatementValidatorBase, ModbusSetInitializer>();
			statementRegistry.RegisterStatement<ModbusWaitStatement, ModbusWaitGenerator, StatementValidatorBase, ModbusWaitInitializer>();
			statementRegistry.RegisterStatement<StartModbusClientStatement, StartModbusClientGenerator, StatementValidatorBase, StartModbusClientInitializer>();
			statementRegistry.RegisterStatement<StopModbusClientStatement, StopModbusClientGenerator, StatementValidatorBase, StopModbusClientInitializer>();
			statementRegistry.RegisterStatement<InRangeStatement, InRangeGenerator>();
			statementRegistry.RegisterStatement<SetHeadStatement, SetHeadGenerator, StatementValidatorBase, SetHeadArgumentInitializer>();
			statementRegistry.RegisterStatement<RegisterTemplateStatement, RegisterTemplateGenerator>();
			statementRegistry.RegisterStatement<GetTemplateLocationStatement, GetTemplateLocationGenerator, StatementValidatorBase, GetTemplateLocationArgumentInitializer>();
			// The generator, validator and initializer names here do not repeat the statement
			// type's name. The pairing comes only from the type arguments on this line, so
			// matching names are not required for a statement and its helpers to be linked.
			statementRegistry.RegisterStatement<RegisterMessageServerCommandStatement, RegisterCommandGenerator, RegisterCommandValidator, RegisterCommandArgumentInitializer>();
			statementRegistry.RegisterStatement<StopMessageServerStatement, StopServerGenerator>();
			statementRegistry.RegisterStatement<StartMessageServerStatement, StartServerGenerator, StatementValidatorBase, StartServerArgumentInitializer>();
			statementRegistry.RegisterStatement<WaitMessageServerCommandStatement, WaitCommandGenerator>();
			// Full four-argument shape with a dedicated validator, like
			// RegisterMessageServerCommandStatement above. Most of the other message-server
			// entries pass a generator only, or the base validator with an initializer.
			statementRegistry.RegisterStatement<ReportMessageServerCommandStatusStatement, ReportCommandStatusGenerator, ReportCommandStatusValidator, ReportCommandStatusArgumentInitializer>();
			statementRegistry.RegisterStatement<GetMessageServerNumericCommandArgumentStatement, GetNumericCommandArgumentGenerator, StatementValidatorBase, GetNumericCommandArgumentInitializer>();
			statementRegistry.RegisterStatement<GetMessageServerValueCommandArgumentStatement, GetValueCommandArgumentGenerator, GetValueCommandArgumentValidator, GetValueCommandArgumentInitializer>();
			statementRegistry.RegisterStatement<SendMessageServerStatusMessageStatement, SendStatusMessageGenerator>();
			statementRegistry.RegisterStatement<MoveToTouchStatement, MoveToTouchGenerator, MoveToTouchValidator, MoveToTouchArgumentInitializer>();
			statementRegistry.RegisterStatement<RefineSlotStatement, RefineSlotGenerator, RefineSlotValidator, RefineSlotArgumentInitializer>();
			statementRegistry.RegisterStatement<MoveComplianceStatement, MoveComplianceGenerator, StatementValidatorBase, MoveComplianceArgumentInitializer>();
			// AutoSettingsStatement is paired with AutoAdjustGenerator. As with the message-server
			// entries, only the position on this line links them.
			statementRegistry.RegisterStatement<AutoSettingsStatement, AutoAdjustGenerator, StatementValidatorBase, AutoSettingsArgumentInitializer>();

			//Add the necessary resources
			statementRegistry.RegisterResource<InitializeControlResource>();
			// Resources take a single type argument and, within this method, are not linked to any
			// statement call. Their list is kept separately from the statement list above.
			statementRegistry.RegisterResource<MoveResource>();
			statementRegistry.RegisterResource<MoveAxisResource>();
			statementRegistry.RegisterResource<MoveRelativeResource>();
			statementRegistry.RegisterResource<PathMoveResource>();

			// Several gripper-related resources are registered one after another here. Each is its
			// own call with no shared arguments, so they are independent registrations in this
			// code.
			statementRegistry.RegisterResource<GripperVariablesResource>();
			statementRegistry.RegisterResource<DioGripperResource>();
			statementRegistry.RegisterResource<ServoGripperResource>();
			statementRegistry.RegisterResource<GripperResource>();
			statementRegistry.RegisterResource<SignalResource>();
			statementRegistry.RegisterResource<RetractZResource>();
			statementRegistry.RegisterResource<TaskControlResource>();
			// DataManagerResources, like ArrayCopyResources further down, has a plural name but is
			// registered exactly like the others, with one type per call.
			statementRegistry.RegisterResource<DataManagerResources>();
			// Vision resources are registered back to back from here; each call names a single
			// type, as with every other resource.
			statementRegistry.RegisterResource<PvVisionResource>();
			statementRegistry.RegisterResource<PvSourceResource>();
			statementRegistry.RegisterResource<StereoVisionResource>();
			statementRegistry.RegisterResource<StereoCalibrationSourceResource>();
			statementRegistry.RegisterResource<StereoLocatorSourceResource>();
			statementRegistry.RegisterResource<VisionUtilityFunctionsSourceResource>();
			statementRegistry.RegisterResource<PickPlaceResource>();
			statementRegistry.RegisterResource<ReportErrorDefaultResource>();
			statementRegistry.RegisterResource<GenerateErrorDefaultResource>();
			statementRegistry.RegisterResource<PalletStatusResource>();
			statementRegistry.RegisterResource<CalculateFrameResource>();
			statementRegistry.RegisterResource<LoadVisionProjectResource>();
			statementRegistry.RegisterResource<ClassifyCheckResource>();
			// No statement named like AutoCenterResource is registered above. This shows the
			// resource list is not derived from the statement list, and each must be kept up to
			// date on its own.
			statementRegistry.RegisterResource<AutoCenterResource>();
			statementRegistry.RegisterResource<DetectHeightResource>();
			statementRegistry.RegisterResource<ShiftLocationResource>();
			statementRegistry.RegisterResource<ReadBarcodeResource>();
			statementRegistry.RegisterResource<ExtractComponentResource>();
			statementRegistry.RegisterResource<SetComponentResource>();
			statementRegistry.RegisterResource<ModbusClientResource>();
			statementRegistry.RegisterResource<CarrierPickPlaceResource>();
			statementRegistry.RegisterResource<MoveTriggerResource>();
			statementRegistry.RegisterResource<InRangeResource>();
			statementRegistry.RegisterResource<ArrayCopyResources>();
			statementRegistry.RegisterResource<SetHeadResource>();
			statementRegistry.RegisterResource<ObjectFinderRefineResource>();
			// The message-server resources are registered as separate types on consecutive lines.
			// Removing one does not change how the calls around it are made.
			statementRegistry.RegisterResource<EIPMessageServerResource>();
			statementRegistry.RegisterResource<MessageServerCommonResource>();
			statementRegistry.RegisterResource<MessageServerStandardCommandsResource>();
			statementRegistry.RegisterResource<TCPMessageServerResource>();
			statementRegistry.RegisterResource<FocusFiducialResource>();
			// Vector3Resource and Matrix3x3Resource take the same one-type form as the rest.
			// Nothing here ties them to a particular statement.
			statementRegistry.RegisterResource<Vector3Resource>();
			statementRegistry.RegisterResource<Matrix3x3Resource>();
			statementRegistry.RegisterResource<LibraryFunctionsResource>();
			// From here to the end, resources named after the force and compliance statements
			// above are registered. Each still needs its own line here, because registering the
			// matching statement does not register them.
			statementRegistry.RegisterResource<ComplianceResource>();
			statementRegistry.RegisterResource<FilterResource>();
			statementRegistry.RegisterResource<ForceControlResource>();
			statementRegistry.RegisterResource<ForceGraphicsResource>();
			statementRegistry.RegisterResource<MoveToTouchResource>();
			statementRegistry.RegisterResource<RefineSlotResource>();
			statementRegistry.RegisterResource<MoveComplianceResource>();
			// Last registration; Initialize returns with no result, so callers learn about
			// problems only from exceptions the registry throws.
			statementRegistry.RegisterResource<AutoSettingsResource>();
		}
		#endregion

		#region Public Constants
		/// <summary>
		/// Public const strings are copied into the compiled code of every assembly that reads
		/// them. A changed value takes effect in those assemblies only after they are rebuilt.
		/// </summary>
		public const string EditorContext_InputSignal = "InputSignal";
		/// <summary>
		/// Each value equals the part of its constant's name after EditorContext_, so the four
		/// values differ from one another. The Array variants pair with the plain input and output
		/// keys.
		/// </summary>
		public const string EditorContext_InputArraySignal = "InputArraySignal";
		public const string EditorContext_OutputSignal = "OutputSignal";
		/// <summary>
		/// Last of the four keys. No code in this class reads these constants, so their use lies
		/// with callers, which compare against these exact strings.
		/// </summary>
		public const string EditorContext_OutputArraySignal = "OutputArraySignal";
		#endregion
	}
}
