using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Generation
{
    /// <summary>
    /// Writes the GPL module of a sequence: module variables for the current state and error
    /// tracking, a public Sub named after the sequence that runs the state machine, and one Sub per
    /// state holding its statements' code followed by its transitions. The segment map records the
    /// lines of each statement and state.
    /// </summary>
    public class GplSequenceGenerator
    {
        private const string Indent = "    ";

        private readonly IGplNameService gplNameService;
        private readonly IStatementRegistry statementRegistry;

        public GplSequenceGenerator(IGplNameService gplNameService, IStatementRegistry statementRegistry)
        {
            this.gplNameService = gplNameService;
            this.statementRegistry = statementRegistry;
        }

        /// <summary>
        /// Writes the module to SequenceUtils.GetGplCodeFileName in the directory and gives that
        /// file name back.
        /// </summary>
        public void GenerateToFile(GplSequence sequence, string directory, out string fileName)
        {
            Generate(sequence, out var contents, out _);
            // The file name comes from the sequence name alone, so a second run overwrites the
            // earlier file. The segment map is not kept.
            fileName = SequenceUtils.GetGplCodeFileName(sequence.Name);
            File.WriteAllText(Path.Combine(directory, fileName), contents);
        }

        /// <summary>
        /// Lines are joined with Environment.NewLine; map line numbers start at 1.
        /// </summary>
        public void Generate(GplSequence sequence, out string contents, out GplSegmentMap segmentMap)
        {
            var states = sequence.States;
            var lines = new List<string>();
            segmentMap = new GplSegmentMap();

            // The error variables are module-level Publics, so their values are still there after
            // a state Sub's Catch has finished.
            SequenceUtils.GetErrorTrackingVariableNames(out var exception, out var code, out var codePrevious, out var message,
                out var errorState, out var responseMask, out var response, out var report);
            var currentState = SequenceUtils.GetStateTrackingVariableName();

            lines.Add("' Generated from sequence " + sequence.Name + "; changes made here are overwritten.");
            lines.Add("Module " + SequenceUtils.GetModuleName(gplNameService, sequence.Name));
            lines.Add(Indent + "Public " + currentState + " As Integer");
            lines.Add(Indent + "Public " + exception + " As Exception");
            lines.Add(Indent + "Public " + code + " As Integer");
            lines.Add(Indent + "Public " + codePrevious + " As Integer");
            lines.Add(Indent + "Public " + message + " As String");
            lines.Add(Indent + "Public " + errorState + " As Integer");
            lines.Add(Indent + "Public " + responseMask + " As Integer");
            lines.Add(Indent + "Public " + response + " As Integer");
            lines.Add(Indent + "Public " + report + " As String");
            lines.Add("");

            // The state machine: each state Sub sets the next state's index; -1 ends the run.
            lines.Add(Indent + "Public Sub " + gplNameService.ParseName(sequence.Name) + "()");
            // With no states the loop condition is false at once, and the Sub returns without
            // calling anything.
            lines.Add(Indent + Indent + currentState + " = " + (states.Length > 0 ? "0" : "-1"));
            lines.Add(Indent + Indent + "Do While " + currentState + " >= 0");
            lines.Add(Indent + Indent + Indent + "Select " + currentState);
            for (var i = 0; i < states.Length; i++)
            {
                // Case numbers are positions in the states array. GetTargetIndex uses
                // Array.IndexOf on the same array, so reordering states changes both together.
                lines.Add(Indent + Indent + Indent + Indent + "Case " + StringUtils.ToString(i));
                lines.Add(Indent + Indent + Indent + Indent + Indent + GetStateSubName(states[i]) + "()");
            }
            // Any index with no Case (for example one beyond the last state) ends the run instead
            // of looping forever.
            lines.Add(Indent + Indent + Indent + Indent + "Case Else");
            lines.Add(Indent + Indent + Indent + Indent + Indent + currentState + " = -1");
            lines.Add(Indent + Indent + Indent + "End Select");
            lines.Add(Indent + Indent + "Loop");
            lines.Add(Indent + "End Sub");

            // State Subs are written after the dispatcher, so their map line numbers depend on
            // every line added above.
            for (var i = 0; i < states.Length; i++)
            {
                lines.Add("");
                GenerateState(states, i, lines, segmentMap);
            }

            lines.Add("End Module");
            contents = string.Join(Environment.NewLine, lines);
        }

        private void GenerateState(ISequenceState[] states, int index, List<string> lines, GplSegmentMap segmentMap)
        {
            var state = states[index];
            var currentState = SequenceUtils.GetStateTrackingVariableName();
            SequenceUtils.GetErrorTrackingVariableNames(out var exception, out var code, out var codePrevious, out var message,
                out var errorState, out _, out _, out _);

            // This is the 1-based line of the "' State" comment, where the state's range in the
            // map starts.
            var stateStart = lines.Count + 1;
            var body = Indent + Indent + Indent;
            lines.Add(Indent + "' State " + state.Name);
            lines.Add(Indent + "Private Sub " + GetStateSubName(state) + "()");
            lines.Add(Indent + Indent + "Try");

            // Statements, then the conditional transitions in their order, then success.
            var segments = GenerateSegments(state);
            // Tokens are replaced inside each segment's lines before those lines are copied below.
            // The returned references are replaced later, over the whole Sub.
            var references = ResolveVariables(segments);
            var stateLines = new List<string>();
            var level = 0;
            foreach (var segment in segments)
            {
                // IndentBefore applies before the segment's own lines (for example an End going
                // back out a level). The level is clamped at 0, so an unmatched closer cannot make
                // a negative indent.
                level = Math.Max(0, level + (segment.Statement?.IndentBefore ?? 0));
                // This counts lines already in the file plus lines buffered for this Sub. It holds
                // only because stateLines are appended to lines one for one.
                var start = lines.Count + stateLines.Count + 1;
                foreach (var line in segment.Lines.Lines)
                {
                    stateLines.Add(body + string.Concat(Enumerable.Repeat(Indent, level)) + line);
                }
                segmentMap.AddSegment(segment.StatementInstance.Identifier, start, segment.Lines.Count);
                // IndentAfter applies to the following segments, for example the body after an If.
                level = Math.Max(0, level + (segment.Statement?.IndentAfter ?? 0));
            }

            // Conditional transitions are tested in list order, and the first true one wins
            // because AddTransition exits the Sub.
            foreach (var transition in state.UserTransitions.Where(t => t.Configuration == UserTransitionConfiguration.Conditional))
            {
                var condition = ConditionalFormatter.Format(transition.Conditional, item => item.Generate());
                AddTransition(stateLines, body, "If (" + condition + ") Then", transition, states);
            }
            // This is reached only when no conditional transition fired.
            stateLines.Add(body + currentState + " = " + GetTargetIndex(states, state.SuccessTransition));

            stateLines.Add(Indent + Indent + "Catch ex As Exception");
            stateLines.Add(body + exception + " = ex");
            // The previous code is saved before it is overwritten, so the error before this one
            // stays readable.
            stateLines.Add(body + codePrevious + " = " + code);
            stateLines.Add(body + code + " = ex.ErrorCode");
            stateLines.Add(body + message + " = ex.Message");
            // This records the index of the state that raised the error.
            stateLines.Add(body + errorState + " = " + StringUtils.ToString(index));
            // An error transition with no codes is left out, because it would have no condition to
            // test.
            foreach (var transition in state.UserTransitions.Where(t => t.Configuration == UserTransitionConfiguration.Error && t.ErrorCodes.Length > 0))
            {
                var condition = string.Join(" Or ", transition.ErrorCodes.Select(c => code + " = " + StringUtils.ToString(c)));
                AddTransition(stateLines, body, "If " + condition + " Then", transition, states);
            }
            // This is the fallback when no listed error code matched.
            stateLines.Add(body + currentState + " = " + GetTargetIndex(states, state.ErrorTransition));
            stateLines.Add(Indent + Indent + "End Try");

            // Output references are replaced across the whole Sub, so an output of one statement
            // can be used in later statements and in transition conditions of the same state.
            lines.AddRange(stateLines.Select(l => Replace(l, references)));
            lines.Add(Indent + "End Sub");
            // The range runs from the state comment through End Sub, inclusive.
            segmentMap.AddStateProgram(state.Name, stateStart, lines.Count);
        }

        private IList<GplCodeSegment> GenerateSegments(ISequenceState state)
        {
            // This must run before the generators, because they read AssociatedStatement.
            LinkBlocks(state.Instructions);

            var segments = new List<GplCodeSegment>();
            foreach (var instance in state.Instructions)
            {
                var statement = statementRegistry.GetStatement(instance);
                segments.Add(statementRegistry.GetGenerator(instance).Generate(state, statement, instance));
            }

            return segments;
        }

        /// <summary>
        /// Links each End to the For, If, While or Select it closes, which its generator reads.
        /// </summary>
        private static void LinkBlocks(StatementInstance[] instructions)
        {
            var open = new Stack<StatementInstance>();
            foreach (var instance in instructions)
            {
                switch (instance.StatementIdentifier)
                {
                    case "GPL_For":
                    case "GPL_If":
                    case "GPL_While":
                    case "GPL_Value":
                        open.Push(instance);
                        break;
                    case "GPL_End":
                        // An End closes the innermost open block. An End with nothing open gets
                        // null.
                        instance.LinkingInformation.AssociatedStatement = open.Count > 0 ? open.Pop() : null;
                        break;
                }
            }
        }

        /// <summary>
        /// Gives each declared variable a name unique in the state Sub (base name, then base name
        /// with 2, 3, ...) unless it keeps its name as typed, and writes the names over the tokens
        /// of its segment. Names kept as typed are reserved first, so the others avoid them.
        /// Returns the names of the ^{id}^ output references.
        /// </summary>
        private Dictionary<string, string> ResolveVariables(IEnumerable<GplCodeSegment> segments)
        {
            // Name lookups ignore case. Kept names are seeded first, so a resolved name never
            // takes one of them.
            var used = new HashSet<string>(segments.SelectMany(s => s.Variables).Where(v => !v.ResolveName).Select(v => v.Name), StringComparer.OrdinalIgnoreCase);
            var references = new Dictionary<string, string>();
            foreach (var segment in segments)
            {
                var tokens = new Dictionary<string, string>();
                foreach (var variable in segment.Variables)
                {
                    if (variable.ResolveName)
                    {
                        var baseName = gplNameService.ParseName(variable.BaseName);
                        variable.Name = baseName;
                        // Numbering starts at 2: if "count" is taken, the next tries are "count2",
                        // then "count3". Reserved GPL names are skipped the same way.
                        for (var n = 2; used.Contains(variable.Name) || gplNameService.IsReservedName(variable.Name); n++)
                        {
                            variable.Name = baseName + StringUtils.ToString(n);
                        }
                    }

                    // Kept names are never renamed, so two variables typed with the same name
                    // share it.
                    used.Add(variable.Name);
                    tokens[variable.TokenName] = variable.Name;
                    if (!string.IsNullOrEmpty(variable.Reference))
                    {
                        // A later variable with the same reference replaces the earlier mapping.
                        references[variable.Reference] = variable.Name;
                    }
                }

                // Tokens such as "@VARIABLE@" repeat across segments, so each segment's own
                // tokens are replaced in its own lines.
                for (var i = 0; i < segment.Lines.Count; i++)
                {
                    segment.Lines[i] = Replace(segment.Lines[i], tokens);
                }
            }

            return references;
        }

        private static string Replace(string line, IEnumerable<KeyValuePair<string, string>> tokens)
        {
            // Longer keys go first, so a key that contains a shorter key is replaced whole rather
            // than partly.
            foreach (var token in tokens.OrderByDescending(t => t.Key.Length))
            {
                line = line.Replace(token.Key, token.Value);
            }

            return line;
        }

        private static void AddTransition(List<string> lines, string indent, string header, IStateTransition transition, ISequenceState[] states)
        {
            lines.Add(indent + header);
            lines.Add(indent + Indent + SequenceUtils.GetStateTrackingVariableName() + " = " + GetTargetIndex(states, transition));
            // Exit Sub stops later transitions and the success or error assignment from
            // overwriting the chosen state.
            lines.Add(indent + Indent + "Exit Sub");
            lines.Add(indent + "End If");
        }

        /// <summary>
        /// A transition without a target ends the run (-1).
        /// </summary>
        private static string GetTargetIndex(ISequenceState[] states, IStateTransition transition)
        {
            // A target not found in states also gives -1 from IndexOf, so it ends the run as well.
            return StringUtils.ToString(transition?.Target == null ? -1 : Array.IndexOf(states, transition.Target));
        }

        private string GetStateSubName(ISequenceState state)
        {
            // ParseName gets the prefixed name, so a sequence state named like a keyword still
            // yields a valid Sub name.
            return gplNameService.ParseName("State_" + state.Name);
        }
    }
}
