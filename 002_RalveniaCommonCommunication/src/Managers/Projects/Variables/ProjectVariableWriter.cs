/*
 * Generates the source text of a GPL module from an array of project data items: a header, one
 * Public declaration per singular item or per array name, then an Init sub that assigns every
 * item's values. Process runs two passes over the shared input, AddDeclarations then
 * AddDefinitions, once for each supported type. Each pass filters the items by type, splits
 * singular items from array items grouped by name, and appends lines through Add into one
 * StringBuilder. The per-type text is chosen through three dictionaries keyed by type, and
 * OnSortFrames orders singular frames so that a frame comes after the frame it references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables {
    public class ProjectVariableWriter {
        /// <summary>
        /// Builds a one-off writer and writes its whole output to fileName through FileUtils.
        /// </summary>
        public static void ToFile(string fileName, string moduleName, GplProjectData[] data) {
            var process = new ProjectVariableWriter(moduleName, data);
            string variableData = process.Process();
            Core.Util.FileUtils.WriteAllText(fileName, variableData);
        }

        public static string ToString(string moduleName, GplProjectData[] data) {
            var process = new ProjectVariableWriter(moduleName, data);
            return process.Process();
        }
        
        private readonly string moduleName;
        private readonly GplProjectData[] data;
        private readonly StringBuilder stringBuilder;
        /// <summary>
        /// GPL type name written after As in each declaration.
        /// </summary>
        private readonly Dictionary<Type, string> typeNameMapping;
        /// <summary>
        /// Tag name used in the comment lines that bracket each definition inside Init.
        /// </summary>
        private readonly Dictionary<Type, string> tagMapping; 
        /// <summary>
        /// Emitter for each type's assignment lines. The three dictionaries share one key set, and
        /// a type missing from any of them throws KeyNotFoundException when it is looked up.
        /// </summary>
        private readonly Dictionary<Type, Action<GplProjectData>> writerFunctions;
        public ProjectVariableWriter(string moduleName, GplProjectData[] data) {
            this.moduleName = moduleName;
            this.data = data;
            stringBuilder = new StringBuilder();
            typeNameMapping = new Dictionary<Type, string> {
                {typeof(FrameData), "RefFrame"},
                {typeof(LocationData), "Location"},
                {typeof(ProfileData), "Profile"},
                {typeof(DoubleVariableData), "Double"},
                {typeof(IntegerVariableData), "Integer"},
                {typeof(SingleVariableData), "Single"},
                {typeof(StringVariableData), "String"}
            };
            tagMapping = new Dictionary<Type, string> {
                {typeof(FrameData), "MotionFrame"},
                {typeof(LocationData), "MotionLocation"},
                {typeof(ProfileData), "MotionProfile"},
                {typeof(DoubleVariableData), "DoubleVariable"},
                {typeof(IntegerVariableData), "IntegerVariable"},
                {typeof(SingleVariableData), "SingleVariable"},
                {typeof(StringVariableData), "StringVariable"},
            };
            writerFunctions = new Dictionary<Type, Action<GplProjectData>> {
                {typeof(FrameData), ProcessFrame},
                {typeof(LocationData), ProcessLocation},
                {typeof(ProfileData), ProcessProfile},
                {typeof(DoubleVariableData), ProcessDoubleData},
                {typeof(IntegerVariableData), ProcessIntegerData},
                {typeof(SingleVariableData), ProcessSingleData},
                {typeof(StringVariableData), ProcessStringData}
            };
        }

        public string Process() {
            // Clearing first lets Process run again on the same instance; each run stamps a new
            // creation time.
            stringBuilder.Clear();
            Add("'GPL Generated Code.  Please do not manually edit");
            Add("'Created: " + StringUtils.ToString(DateTime.Now));
            Add("");
            Add("Module " + moduleName);
            // Singular frames are sorted so that a frame named as another's RefFrame is declared
            // before it.
            AddDeclarations<FrameData>(OnSortFrames);
            AddDeclarations<LocationData>();
            AddDeclarations<ProfileData>();
            AddDeclarations<DoubleVariableData>();
            AddDeclarations<IntegerVariableData>();
            AddDeclarations<SingleVariableData>();
            AddDeclarations<StringVariableData>();
            Add("");
            Add("  Public Sub Init ");
            // Scalar variables are defined first and with grouped array blocks; frames, locations
            // and profiles follow, each array element in its own block.
            AddDefinitions<DoubleVariableData>(true);
            AddDefinitions<IntegerVariableData>(true);
            AddDefinitions<SingleVariableData>(true);
            AddDefinitions<StringVariableData>(true);
            // Frames are defined before locations, whose RefFrame lines name frame variables, and
            // in sorted order, so a referenced frame is assigned before the frames that point at
            // it.
            AddDefinitions<FrameData>(false, OnSortFrames);
            AddDefinitions<LocationData>(false);
            AddDefinitions<ProfileData>(false);
            Add("  End Sub ");
            Add("End Module ");
            return stringBuilder.ToString();
        }

        private void AddDeclarations<T>(Func<T[], T[]> customSorter = null) where T : GplProjectData {
            // This is looked up by the generic type, so T itself must be a key.
            string variableType = typeNameMapping[typeof(T)];
            // The is test also admits subclasses of T and skips null entries.
            T[] allData = data.Where(d => d is T)
                .Cast<T>().ToArray();

            // singular data
            T[] singularData = allData.Where(f => !f.IsArray).ToArray();

            // grouped array data
            Dictionary<string, List<T>> arrayData = allData.Where(f => f.IsArray)
                .GroupBy(x => x.Name)
                .ToDictionary(x => x.Key, x => x.ToList());

            // Only singular items are sorted; array groups keep the order in which their names
            // first appear in data.
            if (customSorter != null) {
                singularData = customSorter(singularData);
            }
            
            // add singular data declarations
            foreach (T value in singularData) {
                Add("  Public " + value.Name + " As "  + variableType);
            }

            // add array data declarations
            foreach (KeyValuePair<string, List<T>> pair in arrayData) {
                string arrayName = pair.Key;
                int arraySize = pair.Value.Count;
                // The upper bound is the number of items sharing the name minus one, not taken
                // from their Index values. For example, three Location items named P give "Public
                // P(2) As Location".
                Add("  Public " + arrayName + "(" + StringUtils.ToString(arraySize - 1) + ") As "  + variableType);
            }
        }

        private void AddDefinitions<T>(bool groupArrayDefinitions, Func<T[], T[]> customSorter = null)
            where T : GplProjectData {
            T[] allData = data.Where(d => d is T)
                .Cast<T>().ToArray();

            // singular data
            T[] singularData = allData.Where(f => !f.IsArray).ToArray();

            // grouped array data
            Dictionary<string, List<T>> arrayData = allData.Where(f => f.IsArray)
                .GroupBy(x => x.Name)
                .ToDictionary(x => x.Key, x => x.ToList());

            if (customSorter != null) {
                singularData = customSorter(singularData);
            }
            
            // write declaration for each singular data value
            foreach (T value in singularData) {
                // Dispatch uses the runtime type, so a subclass of T that is not itself a key
                // throws here even though it passed the filter.
                Type type = value.GetType();
                string variableType = typeNameMapping[type];
                string tagName = tagMapping[type];
                Action<GplProjectData> function = writerFunctions[type];

                // Produces bracket lines such as "'<DoubleVariable>Gain" before and
                // "'</DoubleVariable>" after the assignments.
                Add("    '<" + tagName + ">" +value.Name);
                function(value);
                Add("    '</" + tagName + ">");
            }

            // write declarations for each array
            foreach (KeyValuePair<string, List<T>> pair in arrayData) {
                string arrayName = pair.Key;
                int arraySize = pair.Value.Count;
                // The first element supplies the type and the name for the whole group.
                T value = pair.Value.First();
                Type type = value.GetType();
                string variableType = typeNameMapping[type];
                string tagName = tagMapping[type];
                Action<GplProjectData> function = writerFunctions[type];

                if (groupArrayDefinitions) {
                    // One block holds every element, and its opening line carries the name and the
                    // upper bound, e.g. "'<IntegerVariable>Counts,2" for three elements.
                    Add("    '<" + tagName + ">" + value.Name + "," + StringUtils.ToString(arraySize - 1));
                    foreach (T arrayValue in pair.Value) {
                        // Elements are written in input order; each line's subscript comes from
                        // that element's own Index through GetVariableName.
                        function(arrayValue);
                    }

                    Add("    '</" + tagName + ">");
                }
                else {
                    foreach (T arrayValue in pair.Value) {
                        // Here each element gets its own block. The header carries the element
                        // count itself (3 for three elements), and the tag lines have no indent.
                        Add("'<" + tagName + ">" + value.Name + "," + StringUtils.ToString(arraySize));
                        function(arrayValue);
                        Add("'</" + tagName + ">");
                    }
                }
            }
        }

        private void ProcessFrame(GplProjectData data) {
            var frame = (FrameData) data;
            string variableName = GetVariableName(data);
            Add("    " + variableName + " = New RefFrame");
            // The frame type is written as the integer value of its enum.
            Add("    " + variableName + ".Type = " + StringUtils.ToString(((int)frame.FrameType)));

            if (!string.IsNullOrEmpty(frame.Text)) {
                // Embedded quotes are doubled so the text stays a single quoted literal.
                Add("    " + variableName + ".Text = \"" + frame.Text.Replace("\"", "\"\"") + "\"");
            }

            if (!string.IsNullOrEmpty(frame.RefFrame)) {
                // Written as a bare identifier naming another frame variable; OnSortFrames is what
                // puts that frame's definition earlier.
                Add("    " + variableName + ".Loc.RefFrame = " + frame.RefFrame);
            }

            // Pallet settings are written only for pallet frames. Index slots 1, 2 and 3 hold row,
            // column and layer.
            if (frame.FrameType == FrameType.PalletFrame) {
                Add("    " + variableName + ".PalletIndex(1) = " + StringUtils.ToString(frame.PalletIndexRow));
                Add("    " + variableName + ".PalletIndex(2) = " + StringUtils.ToString(frame.PalletIndexColumn));
                Add("    " + variableName + ".PalletIndex(3) = " + StringUtils.ToString(frame.PalletIndexLayer));

                Add("    " + variableName + ".PalletMaxIndex(1) = " + StringUtils.ToString(frame.PalletMaxRows));
                Add("    " + variableName + ".PalletMaxIndex(2) = " + StringUtils.ToString(frame.PalletMaxColumns));
                Add("    " + variableName + ".PalletMaxIndex(3) = " + StringUtils.ToString(frame.PalletMaxLayers));

                Add("    " + variableName + ".PalletPitch(1) = " + StringUtils.ToString(frame.PalletPitchRow));
                Add("    " + variableName + ".PalletPitch(2) = " + StringUtils.ToString(frame.PalletPitchColumn));
                Add("    " + variableName + ".PalletPitch(3) = " + StringUtils.ToString(frame.PalletPitchLayer));

                Add("    " + variableName + ".PalletOrder = " + StringUtils.ToString(((int)frame.PalletOrder)));
            }

            // The offset is passed as X, Y, Z, Yaw, Pitch and Roll.
            Add("    " + variableName + ".Loc.XYZ(" +
                StringUtils.ToString(frame.Offset.X) + "," + 
                StringUtils.ToString(frame.Offset.Y) + "," +
                StringUtils.ToString(frame.Offset.Z) + "," +
                StringUtils.ToString(frame.Offset.Yaw) + "," +
                StringUtils.ToString(frame.Offset.Pitch) + "," +
                StringUtils.ToString(frame.Offset.Roll) + ")");
        }

        private void ProcessLocation(GplProjectData data) {
            var location = (LocationData) data;
            string variableName = GetVariableName(data);
            Add("    " + variableName + " = New Location ");

            if (!string.IsNullOrEmpty(location.Text)) {
                Add("    " + variableName + ".Text = \"" + location.Text.Replace("\"", "\"\"") + "\"");
            }

            // Angles locations get Type 1 and joint values; every other location type is written
            // as Cartesian with Type 0.
            if (location.Type == LocationType.Angles) {
                Add("    " + variableName + ".Type = 1");
                // The Angles call always takes twelve values. Joints are cast to float and copied
                // into a zeroed array, so six joints give six values followed by six zeros, and
                // any joints past the twelfth are dropped.
                float[] angles = new float[12];
                float[] joints = location.JointPosition.ToArray().Select(d => (float)d).ToArray();
                int count = Math.Min(joints.Length, angles.Length);
                Array.Copy(joints, angles, count);
                
                Add("    " + variableName + ".Angles(" +
                    StringUtils.ToString(angles[0]) + "," + 
                    StringUtils.ToString(angles[1]) + "," +
                    StringUtils.ToString(angles[2]) + "," +
                    StringUtils.ToString(angles[3]) + "," +
                    StringUtils.ToString(angles[4]) + "," +
                    StringUtils.ToString(angles[5]) + "," +
                    StringUtils.ToString(angles[6]) + "," +
                    StringUtils.ToString(angles[7]) + "," +
                    StringUtils.ToString(angles[8]) + "," +
                    StringUtils.ToString(angles[9]) + "," +
                    StringUtils.ToString(angles[10]) + "," +
                    StringUtils.ToString(angles[11]) + ")");
            }
            else {
                Add("    " + variableName + ".Type = 0");
                Add("    " + variableName + ".XYZ(" +
                    StringUtils.ToString(location.CartesianLocation.X) + "," + 
                    StringUtils.ToString(location.CartesianLocation.Y) + "," +
                    StringUtils.ToString(location.CartesianLocation.Z) + "," +
                    StringUtils.ToString(location.CartesianLocation.Yaw) + "," +
                    StringUtils.ToString(location.CartesianLocation.Pitch) + "," +
                    StringUtils.ToString(location.CartesianLocation.Roll) + ")");
            }

            Add("    " + variableName + ".ZWorld = " + StringUtils.ToString(location.ZWorld));
            Add("    " + variableName + ".ZClearance = " + StringUtils.ToString(location.ZClearance));

            if (!string.IsNullOrEmpty(location.PosWrtRef)) {
                // Copies the PosWrtRef member of the named variable rather than writing a literal
                // value.
                Add("    " + variableName + ".PosWrtRef = " + location.PosWrtRef + ".PosWrtRef");
            }

            if (!string.IsNullOrEmpty(location.RefFrame)) {
                Add("    " + variableName + ".RefFrame = " + location.RefFrame);
            }

            Add("    " + variableName + ".Config = " + StringUtils.ToString(location.Config));
        }

        private void ProcessProfile(GplProjectData data) {
            var profile = (ProfileData) data;
            string variableName = GetVariableName(data);
            Add("    " + variableName + " = New Profile");

            if (!string.IsNullOrEmpty(profile.Text)) {
                Add("    " + variableName + ".Text = \"" + profile.Text.Replace("\"", "\"\"") + "\"");
            }

            Add("    " + variableName + ".Speed = " + StringUtils.ToString(profile.Speed));
            Add("    " + variableName + ".Speed2 = " + StringUtils.ToString(profile.Speed2));
            Add("    " + variableName + ".Accel = " + StringUtils.ToString(profile.Accel));
            Add("    " + variableName + ".Decel = " + StringUtils.ToString(profile.Decel));
            Add("    " + variableName + ".AccelRamp = " + StringUtils.ToString(profile.AccelRamp));
            Add("    " + variableName + ".DecelRamp = " + StringUtils.ToString(profile.DecelRamp));
            Add("    " + variableName + ".Straight = " + StringUtils.ToString(profile.Straight));
            Add("    " + variableName + ".InRange = " + StringUtils.ToString(profile.InRange));
        }

        private void ProcessDoubleData(GplProjectData data) {
            var variable = (DoubleVariableData) data;
            string variableName = GetVariableName(data);
            // Formatted through StringUtils.ToString, like the other numbers.
            Add(string.Format("    {0} = {1}", variableName, StringUtils.ToString(variable.Value)));
        }

        private void ProcessIntegerData(GplProjectData data) {
            var variable = (IntegerVariableData) data;
            string variableName = GetVariableName(data);
            // Uses string.Format's default formatting rather than StringUtils.ToString.
            Add(string.Format("    {0} = {1}", variableName, variable.Value));
        }

        private void ProcessSingleData(GplProjectData data) {
            var variable = (SingleVariableData) data;
            string variableName = GetVariableName(data);
            Add(string.Format("    {0} = {1}", variableName, StringUtils.ToString(variable.Value)));
        }

        private void ProcessStringData(GplProjectData data) {
            var variable = (StringVariableData) data;
            string variableName = GetVariableName(data);
            // Value is put between quotes, with each embedded quote doubled.
            Add("    " + variableName + " = \"" + (variable.Value ?? "").Replace("\"", "\"\"") + "\"");
        }

        private string GetVariableName(GplProjectData projectData) {
            // Array items are addressed by their own Index, so name P with Index 2 gives P(2). A
            // singular item with a null name gives an empty string.
            return projectData.IsArray ? projectData.Name + "(" + StringUtils.ToString(projectData.Index) + ")" : projectData.Name ?? "";
        }

        private void Add(string text) {
            stringBuilder.AppendLineWithUniformEnding(text);
        }

        /// <summary>
        /// Orders frames so that each referenced frame comes before the frames that reference it,
        /// by counting referrers and then placing frames from the unreferenced end inward.
        /// </summary>
        private FrameData[] OnSortFrames(FrameData[] frames) {
            // For each frame, holds how many frames in this array name it as their RefFrame.
            var dependencies = new Dictionary<FrameData, int>();

            foreach (var frame in frames) {
                dependencies.Add(frame, 0);
            }

            foreach (var frame in frames) {
                var referenceName = frame.RefFrame;
                if (!string.IsNullOrEmpty(referenceName)) {
                    // Names match case-insensitively and the first match wins; a reference to a
                    // frame outside this array adds no count.
                    var referenceFrame = frames.FirstOrDefault(f => string.Compare(f.Name, referenceName, true) == 0);
                
                    if (referenceFrame != null) {
                        dependencies[referenceFrame]++;
                    }
                }
            }

            // Starts from frames that no other frame references.
            var queue = new Queue<FrameData>(dependencies
                .Where(pair => pair.Value == 0)
                .Select(pair => pair.Key));

            var sortedList = new List<FrameData>();
            
            while (queue.Count > 0) {
                FrameData frame = queue.Dequeue();
                sortedList.Add(frame);

                // After a frame is placed, its reference loses one count, and it is queued once
                // all of its referrers have been placed.
                var referenceName = frame.RefFrame;
                var referenceFrame = frames.FirstOrDefault(f => string.Compare(f.Name, referenceName, true) == 0);
                if (referenceFrame != null) {
                    dependencies[referenceFrame]--;

                    if (dependencies[referenceFrame] == 0) {
                        queue.Enqueue(referenceFrame);
                    }
                }
            }

            // Frames never placed sit in a reference cycle or lead into one; they are appended in
            // dictionary order.
            var circularDependencies = dependencies
                .Where(pair => !sortedList.Contains(pair.Key))
                .Select(pair => pair.Key);

            sortedList.AddRange(circularDependencies);
            // Reversing puts referenced frames first. For example, with B referencing A and C
            // referencing B, the counts are A 1, B 1, C 0, so the list builds as C, B, A and is
            // returned as A, B, C. Frames in a cycle end up at the front.
            sortedList.Reverse();

            return sortedList.ToArray();
        }
    }
}
