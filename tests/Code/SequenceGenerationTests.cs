using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Processes.PickPlace;
using Ralvenia.Common.Code.Statements.Standard.Conditionals;
using Ralvenia.Common.Code.Statements.Standard.General;
using Ralvenia.Common.Code.Statements.Standard.Modbus;
using Ralvenia.Common.Code.Statements.Standard.Motion;
using Ralvenia.Common.Code.Statements.Standard.Vision;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Code
{
    public class SequenceGenerationTests
    {
        private static string[] Generate(CodeTestContext context, out GplSegmentMap map)
        {
            new GplSequenceGenerator(new GplNameService(), context.Registry).Generate(context.Sequence, out var text, out map);
            return text.Split(Environment.NewLine);
        }

        private static int IndexOf(string[] lines, string code) => Array.FindIndex(lines, l => l.Trim() == code);

        [Fact]
        public void IfMoveEnd_GeneratesEachStatementsCodeInOrderInTheStateSub()
        {
            var context = new CodeTestContext();
            var ifInstance = context.Add(IfStatement.Statement_Identifier);
            ifInstance.SetInputArgument(ConditionalStatementBase.Argument_Condition, context.Condition("count", 3));
            var move = context.Add(MoveStatement.Statement_Identifier);
            move.SetInputArgument(MoveStatement.Argument_Location, context.Location("P1"));
            move.SetInputArgument(MoveStatement.Argument_Profile, context.Profile("Fast"));
            var end = context.Add(EndStatement.Statement_Identifier);

            var lines = Generate(context, out var map);

            var sub = IndexOf(lines, "Private Sub State_Run()");
            var ifLine = IndexOf(lines, "If (count > 3) Then");
            var moveLine = IndexOf(lines, "Motion_DoMove(0, 0, P1, Fast, True)");
            var endLine = IndexOf(lines, "End If");
            Assert.True(sub >= 0 && sub < ifLine && ifLine < moveLine && moveLine < endLine, string.Join("\n", lines));
            Assert.Equal("Module Module_Pick", lines[1]);
            Assert.Equal("End Module", lines.Last());
            // The move is indented inside the If, and the map points at each statement's line.
            Assert.True(lines[moveLine].IndexOf('M') > lines[ifLine].IndexOf('I'));
            Assert.True(map.GetSegmentLines(move.Identifier, out var start, out var last));
            Assert.Equal(moveLine + 1, start);
            Assert.Equal(start, last);
            Assert.Contains(map.SegmentStates, s => s.Name == context.Run.Name && s.StartLineNumber <= ifLine && s.EndLineNumber > endLine);
        }

        [Fact]
        public void StateMachine_RunsStatesByIndexAndFollowsTheirTransitions()
        {
            var context = new CodeTestContext();

            var lines = Generate(context, out _);

            // Initialize goes to Run on success and to Error on error; Run loops on itself.
            Assert.Contains("Public Sub Pick()", lines.Select(l => l.Trim()));
            Assert.True(IndexOf(lines, "Case 1") + 1 == IndexOf(lines, "State_Run()"));
            var run = IndexOf(lines, "Private Sub State_Run()");
            var runLines = lines.Skip(run).TakeWhile(l => l.Trim() != "End Sub").Select(l => l.Trim()).ToList();
            Assert.Equal("CurrentState = 1", runLines[runLines.IndexOf("Try") + 1]);
            Assert.Contains("CurrentState = 2", runLines.SkipWhile(l => !l.StartsWith("Catch")));
        }

        [Fact]
        public void DisabledStatement_IsKeptAsCommentAndDisabledIfStaysBalanced()
        {
            var context = new CodeTestContext();
            var ifInstance = context.Add(IfStatement.Statement_Identifier);
            ifInstance.Disabled = true;
            var move = context.Add(MoveStatement.Statement_Identifier);
            move.SetInputArgument(MoveStatement.Argument_Location, context.Location("P1"));
            move.SetInputArgument(MoveStatement.Argument_Profile, context.Profile("Fast"));
            move.Disabled = true;
            context.Add(EndStatement.Statement_Identifier);

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Contains("If False Then", lines);
            Assert.Contains("' Motion_DoMove(0, 0, P1, Fast, True)", lines);
            Assert.DoesNotContain("Motion_DoMove(0, 0, P1, Fast, True)", lines);
            Assert.Contains("End If", lines);
        }

        [Fact]
        public void GetVisionLocationInFrameNoOffsetMode_CopiesTheResultIntoTheFrame()
        {
            var context = new CodeTestContext();
            var getLocation = context.Add(GetVisionLocationStatement.Statement_Identifier);
            getLocation.SetInputArgument(GetVisionLocationStatement.Argument_LocationMode, VisionLocationMode.FrameNoOffset);
            getLocation.SetInputArgument(GetVisionLocationStatement.Argument_VisionProcess, new VisionProcessLink(context.Language, context.Log) { Name = "Find" });
            getLocation.SetInputArgument(GetVisionLocationStatement.Argument_VisionTool, new VisionToolLink(context.Language, context.Log) { Name = "Part" });
            getLocation.SetInputArgument(GetVisionLocationStatement.Argument_PickingSurfaceLocation, context.Location("Surface"));
            getLocation.SetInputArgument(GetVisionLocationStatement.Argument_Frame, new GplFrameLink(context.Language, context.Log) { Name = "Tray" });

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            var load = IndexOf(lines, "targetLocation = Vision_LoadResult(1, \"Find\", \"Part\", 1, Nothing, Surface)");
            Assert.True(load >= 0, string.Join("\n", lines));
            Assert.Equal("Tray.Loc.XYZ(targetLocation.X, targetLocation.Y, targetLocation.Z, targetLocation.Yaw, targetLocation.Pitch, targetLocation.Roll)", lines[load + 1]);
        }

        [Fact]
        public void ModbusClientStatusOnChannel2_QueriesTheRunStateOfChannel2()
        {
            var context = new CodeTestContext();
            var status = context.Add(ModbusClientStatusStatement.Statement_Identifier);
            status.SetInputArgument(ModbusClientStatusStatement.Argument_Channel, 2);

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Contains("runState = ModbusClient.IsRunning(2)", lines);
        }

        [Fact]
        public void SampleWithDumpPosition_MovesThereWithTheDumpProfile()
        {
            var context = new CodeTestContext();
            var settings = new PickPlaceApplicationSampleSettings(context.Language, context.Log, new GplNameService());
            settings.InitialPositionProperties.SafePosition = new GplTransform(0, 0, 100);
            settings.InitialPositionProperties.UseDumpPosition = true;
            new SampleCommand(context, settings).FillInitialState(context.Sequence.States[0]);

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Contains("Motion_DoMove(0, 0, dump_location, dump_profile, True)", lines);
        }

        [Fact]
        public void SampleWithToolApproachOnPlace_PlacesAlongToolZ()
        {
            var context = new CodeTestContext();
            var settings = new PickPlaceApplicationSampleSettings(context.Language, context.Log, new GplNameService());
            settings.PlaceProperties.ApproachProperties.IsWorldApproach = false;
            new SampleCommand(context, settings).FillRunState(context.Run);

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Contains(lines, l => l.StartsWith("Motion_PickPlace(True, 50, 1, place_location, place_profile,"));
        }

        [Fact]
        public void Variables_GetUniqueNamesAndOutputReferencesUseThem()
        {
            var context = new CodeTestContext();
            var outer = context.Add(ForStatement.Statement_Identifier);
            context.Add(ForStatement.Statement_Identifier);
            var ifInstance = context.Add(IfStatement.Statement_Identifier);
            var iterator = new ConditionalItemOutputArgument(context.Language, context.Log) { Reference = outer.CreateOutputArgumentReference(ForStatement.Output_Iterator) };
            ifInstance.SetInputArgument(ConditionalStatementBase.Argument_Condition, context.Condition(iterator, ConditionalComparison.Equal, 2));
            context.Add(EndStatement.Statement_Identifier);
            context.Add(EndStatement.Statement_Identifier);
            context.Add(EndStatement.Statement_Identifier);

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Contains("Dim loopCount As Integer", lines);
            Assert.Contains("Dim loopCount2 As Integer", lines);
            Assert.Contains("If (loopCount = 2) Then", lines);
            Assert.Equal(new[] { "End If", "Next", "Next" }, lines.Where(l => l == "End If" || l == "Next"));
        }

        [Fact]
        public void ErrorTransition_SavedAndLoaded_KeepsItsKindAndGeneratesItsErrorCheck()
        {
            var context = new CodeTestContext();
            context.Run.AddUserTransition(new UserTransition(context.Language, context.Log)
            {
                Configuration = UserTransitionConfiguration.Error, ErrorCodes = new[] { -1042 }, Target = context.Sequence.States[0]
            });

            var loaded = (GplSequence)DataTypeBase.Deserialize(context.Language, context.Log, context.Sequence.Save(""));
            new GplSequenceGenerator(new GplNameService(), context.Registry).Generate(loaded, out var text, out _);

            Assert.Equal(UserTransitionConfiguration.Error, loaded.States[1].UserTransitions.Single().Configuration);
            var lines = text.Split(Environment.NewLine).Select(l => l.Trim()).ToArray();
            var check = IndexOf(lines, "If Error_Code = -1042 Then");
            Assert.True(check > IndexOf(lines, "Private Sub State_Run()"), text);
            Assert.Equal("CurrentState = 0", lines[check + 1]);
        }

        [Fact]
        public void ForcedVariableName_AfterAnUnforcedDefault_KeepsItsNameAndTheOtherIsRenamed()
        {
            var context = new CodeTestContext();
            foreach (var (variable, force) in new[] { ("a", false), ("b", true) })
            {
                var capture = context.Add(CaptureNumericVariableStatement.Statement_Identifier);
                capture.SetInputArgument(CaptureNumericVariableStatement.Argument_Variable, new GplNumericVariableLink(context.Language, context.Log) { Name = variable });
                capture.SetInputArgument(CaptureNumericVariableStatement.Argument_ForceVariableName, force);
                capture.SetInputArgument(CaptureNumericVariableStatement.Argument_LocalReferenceName, "num");
            }

            var lines = Generate(context, out _).Select(l => l.Trim()).ToArray();

            Assert.Equal(new[] { "Dim num2 As Double", "num2 = a", "Dim num As Double", "num = b" }, lines.Where(l => l.Contains("num")));
        }

        /// <summary>
        /// The pick-and-place sample's generate command, filling a start or run state on its own;
        /// the steps that need the project and the managers are not run.
        /// </summary>
        private sealed class SampleCommand : PickPlaceGenerateCommand
        {
            public SampleCommand(CodeTestContext context, PickPlaceApplicationSampleSettings settings)
                : base(context.Language, context.Log, context.Registry, null, null, null, null, null, null, null, settings)
            {
            }

            public void FillInitialState(ISequenceState state) => UpdateInitialState(state);

            public void FillRunState(ISequenceState state) => UpdateRunState(state);
        }
    }
}
