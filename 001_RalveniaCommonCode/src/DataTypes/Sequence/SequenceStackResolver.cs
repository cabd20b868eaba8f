/*
 * Maps the current call stacks of the executing threads onto the statements of one sequence.
 * Resolve reads the execution state from ExecutionManager and walks the stack frames of each
 * thread that is not idle. It keeps the frames that belong to this project and to the sequence's
 * .gpl file. For each kept frame it finds the segment-map state whose line range contains the
 * frame's line, then the statement whose segment covers that line. The statements found replace
 * ActiveStatementInstances under a lock and raise a change notification, and Clear empties the
 * list again.
 */
using System.Linq;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class SequenceStackResolver : NotifierBase
    {
        private readonly ExecutionManager executionManager;
        private readonly GplProject project;
        private readonly GplSequence sequence;

        /// <summary>
        /// Built once from the sequence name, in the same form as SequenceUtils.GetGplCodeFileName;
        /// renaming the sequence later does not change it.
        /// </summary>
        private readonly string sequenceGplFile;

        private readonly object lockObject;
        private StatementInstance[] instances;

        public StatementInstance[] ActiveStatementInstances
        {
            get
            {
                lock (lockObject)
                {
                    // The lock only makes the reference swap atomic; callers get the stored array
                    // itself, not a copy.
                    return instances;
                }
            }

            private set
            {
                lock (lockObject)
                {
                    instances = value;
                }

                // Raised outside the lock, after the new array is stored.
                OnPropertyChanged(nameof(ActiveStatementInstances));
            }
        }

        public SequenceStackResolver(ExecutionManager executionManager, GplProject project, GplSequence sequence)
        {
            this.executionManager = executionManager;
            this.project = project;
            this.sequence = sequence;

            sequenceGplFile = this.sequence.Name + ".gpl";

            lockObject = new object();
            // Starts as an empty array rather than null, so the getter and Clear can be used
            // before any Resolve.
            ActiveStatementInstances = new StatementInstance[0];
        }

        public void Resolve()
        {
            var state = executionManager.ExecutionState;
            // Shadows the field: results collect here and are published once, at the end of
            // Resolve.
            var instances = new System.Collections.Generic.List<StatementInstance>();
            var map = sequence.SegmentMap;

            foreach (var threadName in state.ThreadNames)
            {
                var threadState = state.GetThreadState(threadName);
                // Idle threads (not started or stopped) are skipped, so their last stack is not
                // shown as running.
                if (threadState == GplThreadState.Idle)
                {
                    continue;
                }

                var threadStack = state.GetThreadStack(threadName);
                // A thread whose stack is marked invalid is skipped entirely.
                if (!threadStack.objValid)
                {
                    continue;
                }

                // The project name, file name and file line arrays are read in parallel by the
                // same index, and index 0 is treated as the top of the stack.
                for (var i = 0; i < threadStack.objProjectName.Length; i++)
                {
                    var isTopOfStack = i == 0;
                    var matchingProject = string.Compare(threadStack.objProjectName[i], project.Name, ignoreCase: true) == 0;
                    var matchingFile = string.Compare(threadStack.objFileName[i], sequenceGplFile, ignoreCase: true) == 0;

                    if (!matchingProject || !matchingFile)
                    {
                        continue;
                    }

                    var lineNumber = threadStack.objFileLine[i];
                    var matchingState = map.SegmentStates.FirstOrDefault(s => lineNumber >= s.StartLineNumber && lineNumber <= s.EndLineNumber);
                    if (matchingState == null)
                    {
                        continue;
                    }

                    // The segment state is matched to a sequence state by name, ignoring case.
                    var seqState = sequence.States.FirstOrDefault(s => string.Compare(s.Name, matchingState.Name, ignoreCase: true) == 0);
                    if (seqState == null)
                    {
                        continue;
                    }

                    var statements = seqState.Instructions;
                    StatementInstance instance = null;

                    for (var j = 0; j < statements.Length; j++)
                    {
                        var statement = statements[j];
                        var found = map.GetSegmentLines(statement.Identifier, out var segmentStart, out var segmentEnd);
                        if (!found)
                        {
                            continue;
                        }

                        // Takes the first statement, in instruction order, whose segment ends at
                        // or after the frame line.
                        if (lineNumber > segmentEnd)
                        {
                            continue;
                        }

                        // lineNumber == segmentEnd or lineNumber <= segmentEnd
                        // need to check the top of stack special case
                        // current line could be the start of the next statement
                        if (!isTopOfStack && lineNumber == segmentEnd && j > 0)
                        {
                            statement = statements[j - 1];
                        }

                        instance = statement;
                        break;
                    }

                    // A frame below the top whose line is past the end of every segment falls back
                    // to the last statement; a top frame in that position yields nothing.
                    if (instance == null && !isTopOfStack)
                    {
                        var lastInstance = statements.LastOrDefault();
                        if (lastInstance != null)
                        {
                            map.GetSegmentLines(lastInstance.Identifier, out var segmentStart, out var segmentEnd);
                            if (lineNumber > segmentEnd)
                            {
                                instance = lastInstance;
                            }
                        }
                    }

                    if (instance != null)
                    {
                        // Results are not deduplicated, so a statement can appear once for each
                        // matching frame across all threads.
                        instances.Add(instance);
                    }
                }
            }

            ActiveStatementInstances = instances.ToArray();
        }

        public void Clear()
        {
            // Skips the assignment when already empty, so no redundant change notification is
            // raised.
            if (ActiveStatementInstances.Any())
            {
                ActiveStatementInstances = new StatementInstance[0];
            }
        }
    }
}
