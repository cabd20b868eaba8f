/*
 * Records where each statement's generated code lands, as identifier, first line and line count,
 * plus named state ranges with explicit start and end lines. Segments are added in order and
 * looked up by identifier to get an inclusive line range. Both groups are written to and read from
 * a serialization property as numbered attributes. One lock guards the lists when adding, querying
 * and copying states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class GplSegmentMap
    {
        private readonly object lockObject;
        /// <summary>
        /// These three lists are parallel: entry i of each describes the same segment, so they have
        /// to grow together, as AddSegment does.
        /// </summary>
        private readonly List<string> statementIdentifiers;
        private readonly List<int> startingLines;
        private readonly List<int> segmentLengths;
        private readonly List<GplSegmentState> gplSegmentStates; 

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads add
        /// states.
        /// </summary>
        public GplSegmentState[] SegmentStates
        {
            get
            {
                lock (lockObject)
                    return gplSegmentStates.ToArray();
            }
        }

        public GplSegmentMap()
        {
            lockObject = new object();
            statementIdentifiers = new List<string>();
            startingLines = new List<int>();
            segmentLengths = new List<int>();
            gplSegmentStates = new List<GplSegmentState>();
        }

        public void AddSegment(string segmentIdentifier, int lineStart, int length)
        { 
            lock (lockObject)
            {
                statementIdentifiers.Add(segmentIdentifier);
                startingLines.Add(lineStart);
                segmentLengths.Add(length);
            }
        }

        public bool GetSegmentLines(string statementIdentifier, out int lineStart, out int lineEnd)
        {
            bool found = false;
            lock (lockObject)
            {
                if (statementIdentifiers.Contains(statementIdentifier))
                {
                    int index = statementIdentifiers.IndexOf(statementIdentifier);
                    lineStart = startingLines[index];
                    lineEnd = lineStart + segmentLengths[index] - 1;
                    found = true;
                }
                else
                {
                    lineStart = -1;
                    lineEnd = -1;
                }
            }

            return found;
        }

        /// <summary>
        /// All-or-nothing: the loop stops at the first unknown identifier and both output arrays
        /// stay null; otherwise the arrays line up with the input order. Each identifier is looked
        /// up under its own lock rather than one lock for the whole batch.
        /// </summary>
        public bool GetSegmentLines(string[] identifiers, out int[] lineStart, out int[] lineEnd)
        {
            bool found = true;
            lineStart = null;
            lineEnd = null;

            List<int> lineStarts = new List<int>();
            List<int> lineEnds = new List<int>();
            foreach (var identifier in identifiers)
            {
                int tempStart;
                int tempEnd;
                if (!GetSegmentLines(identifier, out tempStart, out tempEnd))
                {
                    found = false;
                    break;
                }

                lineStarts.Add(tempStart);
                lineEnds.Add(tempEnd);
            }

            if (found)
            {
                lineStart = lineStarts.ToArray();
                lineEnd = lineEnds.ToArray();
            }

            return found;
        }

        public void AddStateProgram(string stateName, int startLineNumber, int endLineNumber)
        {
            lock (lockObject)
            {
                var state = new GplSegmentState(stateName, startLineNumber, endLineNumber);
                gplSegmentStates.Add(state);
            }
        }

        public void OnSave(SerializationProperty property)
        {
            // Writes a count first, then three attributes per segment whose names end in the
            // index, so OnLoad can rebuild the entries in the same order.
            property.Add("StatementCount", statementIdentifiers.Count);
            for (int i = 0; i < statementIdentifiers.Count; i++)
            {
                string propertyName = "StatementIdentifier" + StringUtils.ToString(i);
                property.Add(propertyName, statementIdentifiers[i]);

                propertyName = "StartingLine" + StringUtils.ToString(i);
                property.Add(propertyName, startingLines[i]);

                propertyName = "SegmentLengths" + StringUtils.ToString(i);
                property.Add(propertyName, segmentLengths[i]);
            }

            // States use a separate count and their own attribute names, so the two groups cannot
            // collide.
            property.Add("StateCount", gplSegmentStates.Count);
            for (int i = 0; i < gplSegmentStates.Count; i++)
            {
                string propertyName = "StateName" + StringUtils.ToString(i);
                property.Add(propertyName, gplSegmentStates[i].Name);

                propertyName = "StateStartingLine" + StringUtils.ToString(i);
                property.Add(propertyName, gplSegmentStates[i].StartLineNumber);

                propertyName = "StateEndLine" + StringUtils.ToString(i);
                property.Add(propertyName, gplSegmentStates[i].EndLineNumber);
            }
        }

        /// <summary>
        /// Appends to whatever the map already holds, going through AddSegment and AddStateProgram
        /// so the lists stay parallel and the lock is taken.
        /// </summary>
        public void OnLoad(SerializationProperty property)
        {
            int statementCount = property.GetAttribute<int>("StatementCount");
            for (int i = 0; i < statementCount; i++)
            {
                string propertyName = "StatementIdentifier" + StringUtils.ToString(i);
                string identifier = property.GetAttribute<string>(propertyName);

                propertyName = "StartingLine" + StringUtils.ToString(i);
                int lineStart = property.GetAttribute<int>(propertyName);

                propertyName = "SegmentLengths" + StringUtils.ToString(i);
                int lineLength = property.GetAttribute<int>(propertyName);

                AddSegment(identifier, lineStart, lineLength);
            }

            // The counter variable is reused here for the state count read from StateCount.
            statementCount = property.GetAttribute<int>("StateCount");
            for (int i = 0; i < statementCount; i++)
            {
                string propertyName = "StateName" + StringUtils.ToString(i);
                string identifier = property.GetAttribute<string>(propertyName);

                propertyName = "StateStartingLine" + StringUtils.ToString(i);
                int segmentStart = property.GetAttribute<int>(propertyName);

                propertyName = "StateEndLine" + StringUtils.ToString(i);
                int segmentEnd = property.GetAttribute<int>(propertyName);

                AddStateProgram(identifier, segmentStart, segmentEnd);
            }
        }
    }
}
