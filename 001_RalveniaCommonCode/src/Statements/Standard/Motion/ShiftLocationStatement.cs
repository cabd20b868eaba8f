/*
 * Defines a data statement that shifts a location by offsets in one of four modes: Cartesian in
 * the tool frame, Cartesian in the world frame, per joint, or relative to a second location. The
 * mode argument drives both which offset arguments IsInputArgumentVisible shows and which summary
 * template StatementArgumentText fills. The summary helpers share FormatValues, which reads only
 * the non-zero offsets from the instance and joins them with translated names and units. The
 * visibility switch and the helper dictionaries use the same identifier constants, so adding an
 * offset means updating all of them together.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;
using System;
using System.Linq;
using System.Text;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class ShiftLocationStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_ShiftLocation";

        // Input argument identifiers must be unique for this statement alone
        public const string Argument_Mode = "Mode";
        /// <summary>
        /// Cartesian offsets: X, Y and Z are shown in millimetres in the summary, and Yaw, Pitch
        /// and Roll in degrees.
        /// </summary>
        public const string Argument_OffsetX = "X";
        public const string Argument_OffsetY = "Y";
        public const string Argument_OffsetZ = "Z";
        public const string Argument_OffsetYaw = "Yaw";
        public const string Argument_OffsetPitch = "Pitch";
        public const string Argument_OffsetRoll = "Roll";
        /// <summary>
        /// Joint offsets, each shown in degrees in the summary.
        /// </summary>
        public const string Argument_OffsetJ1 = "Joint1";
        public const string Argument_OffsetJ2 = "Joint2";
        public const string Argument_OffsetJ3 = "Joint3";
        public const string Argument_OffsetJ4 = "Joint4";
        public const string Argument_OffsetJ5 = "Joint5";
        public const string Argument_OffsetJ6 = "Joint6";
        /// <summary>
        /// The location being shifted. It is always visible, unlike Location below, which is shown
        /// only in RelativeToLocation mode.
        /// </summary>
        public const string Argument_ShiftLocation = "ShiftLocation";
        public const string Argument_Location = "Location";

        public ShiftLocationStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_ShiftLocationStatement_DisplayName", "Code_ShiftLocationStatement_Description")
        {
            // Filed under the data category rather than motion, and translated once at
            // construction.
            Category = Translate("Code_StatementCategory_Data");

            // Add input arguments to this statement (if any).
            // Input arguments must have unique identifiers within the statement.
            AddInputArgument<GplLocationLink>(Argument_ShiftLocation, "Code_ShiftLocationStatement_Argument_ShiftLocation", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<ShiftLocationMode>(Argument_Mode, "Code_ShiftLocationStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<double>(Argument_OffsetX, "Code_ShiftLocationStatement_Argument_OffsetX", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetY, "Code_ShiftLocationStatement_Argument_OffsetY", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetZ, "Code_ShiftLocationStatement_Argument_OffsetZ", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetYaw, "Code_ShiftLocationStatement_Argument_OffsetYaw", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetPitch, "Code_ShiftLocationStatement_Argument_OffsetPitch", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetRoll, "Code_ShiftLocationStatement_Argument_OffsetRoll", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ1, "Code_ShiftLocationStatement_Argument_OffsetJ1", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ2, "Code_ShiftLocationStatement_Argument_OffsetJ2", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ3, "Code_ShiftLocationStatement_Argument_OffsetJ3", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ4, "Code_ShiftLocationStatement_Argument_OffsetJ4", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ5, "Code_ShiftLocationStatement_Argument_OffsetJ5", "Code_InputArgumentCategory_Offset", true);
            AddInputArgument<double>(Argument_OffsetJ6, "Code_ShiftLocationStatement_Argument_OffsetJ6", "Code_InputArgumentCategory_Offset", true);
            // Location is the only argument registered with false as the last parameter. It is the
            // reference location read in RelativeToLocation mode.
            AddInputArgument<GplLocationLink>(Argument_Location, "Code_ShiftLocationStatement_Argument_Location", "Code_InputArgumentCategory_Offset", false);
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Mode and ShiftLocation are shown in every mode, since the mode decides which of the
            // rest appear.
            if (argumentIdentifier == Argument_Mode || argumentIdentifier == Argument_ShiftLocation)
            {
                return true;
            }

            // Starts hidden, so a mode value not matched by the switch hides every remaining
            // argument.
            bool visible = false;
            ShiftLocationMode mode = instance.GetInputArgument<ShiftLocationMode>(Argument_Mode);

            switch (mode)
            {
                // Both Cartesian modes expose the same six offsets. For example, CartesianWorld
                // asked about "Joint1" returns false.
                case ShiftLocationMode.CartesianTool:
                case ShiftLocationMode.CartesianWorld:
                    visible = (argumentIdentifier == Argument_OffsetX
                        || argumentIdentifier == Argument_OffsetY
                        || argumentIdentifier == Argument_OffsetZ
                        || argumentIdentifier == Argument_OffsetYaw
                        || argumentIdentifier == Argument_OffsetPitch
                        || argumentIdentifier == Argument_OffsetRoll);
                    break;

                // Joint mode shows only the six joint offsets; X through Roll are hidden even if
                // they hold values.
                case ShiftLocationMode.Joint:
                    visible = (argumentIdentifier == Argument_OffsetJ1
                        || argumentIdentifier == Argument_OffsetJ2
                        || argumentIdentifier == Argument_OffsetJ3
                        || argumentIdentifier == Argument_OffsetJ4
                        || argumentIdentifier == Argument_OffsetJ5
                        || argumentIdentifier == Argument_OffsetJ6);
                    break;

                // Relative mode shows the reference Location plus the six Cartesian offsets, seven
                // arguments in total.
                case ShiftLocationMode.RelativeToLocation:
                    visible = (argumentIdentifier == Argument_Location
                        || argumentIdentifier == Argument_OffsetX
                        || argumentIdentifier == Argument_OffsetY
                        || argumentIdentifier == Argument_OffsetZ
                        || argumentIdentifier == Argument_OffsetYaw
                        || argumentIdentifier == Argument_OffsetPitch
                        || argumentIdentifier == Argument_OffsetRoll);
                    break;
            }

            return visible;
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state, StatementInstance instance)
        {
            string help = string.Empty;
            ShiftLocationMode shiftLocationMode = instance.GetInputArgument<ShiftLocationMode>(Argument_Mode);
            // Reuses the move statement's placeholder text when the shifted location is unset or
            // has no name.
            string shiftLocationName = instance.GetInputArgument<GplLocationLink>(Argument_ShiftLocation)?.Name ?? Translate("Code_MoveStatement_UndefinedLocation");

            // Each mode fills its own template. A mode value not listed leaves help empty, so the
            // summary is an empty string.
            switch (shiftLocationMode)
            {
                case ShiftLocationMode.RelativeToLocation:
                    // The reference location falls back to the same placeholder and is read only
                    // in this mode.
                    string locationName = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_MoveStatement_UndefinedLocation");
                    // Relative mode summarises the Cartesian offsets, matching the arguments
                    // IsInputArgumentVisible shows for this mode.
                    string transformMotion = FormatTransformMotion(instance);
                    help = string.Format(Translate("Code_ShiftLocationStatement_RelativeToLocation"), shiftLocationName, locationName, transformMotion);
                    break;
                case ShiftLocationMode.Joint:
                    // Joint mode lists only joint offsets. For example, Joint2 at 15 gives the
                    // translated J2 name followed by "15 deg".
                    string jointMotion = FormatJointMotion(instance);
                    help = string.Format(Translate("Code_ShiftLocationStatement_Joint"), shiftLocationName, jointMotion);
                    break;
                case ShiftLocationMode.CartesianWorld:
                    string worldMotion = FormatTransformMotion(instance);
                    help = string.Format(Translate("Code_ShiftLocationStatement_CartesianWorld"), shiftLocationName, worldMotion);
                    break;
                case ShiftLocationMode.CartesianTool:
                    string toolMotion = FormatTransformMotion(instance);
                    help = string.Format(Translate("Code_ShiftLocationStatement_CartesianTool"), shiftLocationName, toolMotion);
                    break;
            }

            return help;
        }

        private string FormatTransformMotion(StatementInstance instance)
        {
            // Maps each Cartesian argument identifier to the translation key of its display name.
            // Every key here must also exist in units below.
            var items = new System.Collections.Generic.Dictionary<string, string>()
            {
                { Argument_OffsetX, "Common_Coordinates_X" },
                { Argument_OffsetY, "Common_Coordinates_Y" },
                { Argument_OffsetZ, "Common_Coordinates_Z" },
                { Argument_OffsetYaw, "Common_Coordinates_Yaw" },
                { Argument_OffsetPitch, "Common_Coordinates_Pitch" },
                { Argument_OffsetRoll, "Common_Coordinates_Roll" }
            };
            // Units are literal strings and are not translated: mm for positions and deg for
            // angles.
            var units = new System.Collections.Generic.Dictionary<string, string>()
            {
                { Argument_OffsetX, "mm" },
                { Argument_OffsetY, "mm" },
                { Argument_OffsetZ, "mm" },
                { Argument_OffsetYaw, "deg" },
                { Argument_OffsetPitch, "deg" },
                { Argument_OffsetRoll, "deg" }
            };
            // Both dictionaries are rebuilt on every call.
            return FormatValues(instance, items, units);
        }

        private string FormatJointMotion(StatementInstance instance)
        {
            // Same shape as the Cartesian maps, keyed by the six joint identifiers.
            var items = new System.Collections.Generic.Dictionary<string, string>()
            {
                { Argument_OffsetJ1, "Common_Joints_J1" },
                { Argument_OffsetJ2, "Common_Joints_J2" },
                { Argument_OffsetJ3, "Common_Joints_J3" },
                { Argument_OffsetJ4, "Common_Joints_J4" },
                { Argument_OffsetJ5, "Common_Joints_J5" },
                { Argument_OffsetJ6, "Common_Joints_J6" },
            };
            var units = new System.Collections.Generic.Dictionary<string, string>()
            {
                { Argument_OffsetJ1, "deg" },
                { Argument_OffsetJ2, "deg" },
                { Argument_OffsetJ3, "deg" },
                { Argument_OffsetJ4, "deg" },
                { Argument_OffsetJ5, "deg" },
                { Argument_OffsetJ6, "deg" }
            };
            return FormatValues(instance, items, units);
        }

        private string FormatValues(StatementInstance instance, System.Collections.Generic.Dictionary<string, string> items, System.Collections.Generic.Dictionary<string, string> units)
        {
            System.Text.StringBuilder help = new System.Text.StringBuilder();
            // Collects only the arguments whose value is non-zero, keyed by identifier.
            var activeItems = new System.Collections.Generic.Dictionary<string, double>();

            foreach (var item in items)
            {
                double value = instance.GetInputArgument<double>(item.Key);
                // Zero offsets are left out of the summary. The comparison is exact, so a value of
                // 0.0001 still appears.
                if (value != 0)
                {
                    activeItems.Add(item.Key, value);
                }
            }

            // Snapshots the keys into an array so the loop knows the last index and can skip the
            // trailing separator.
            var activeIdentifiers = activeItems.Keys.ToArray();
            for (var index = 0; index < activeIdentifiers.Length; index++)
            {
                string identifier = activeIdentifiers[index];
                string name = Translate(items[identifier]);
                double value = activeItems[identifier];
                // A key present in items but absent from units throws KeyNotFoundException here,
                // which is why the two maps must share keys.
                string unit = units[identifier];
                // Writes name, value and unit separated by spaces, formatting the number in the
                // current culture. For example, X=10 and Yaw=-5 give the X name, "10 mm", then the
                // Yaw name, "-5 deg", separated by a comma.
                help.AppendFormat("{0} {1} {2}", name, value, unit);
                // The separator goes between entries only and never after the last one.
                if (index < activeIdentifiers.Length - 1)
                {
                    help.Append(", ");
                }
            }

            // When every offset is zero, the text is the translated "nothing" message rather than
            // an empty string.
            if (activeIdentifiers.Length == 0)
            {
                help.Append(Translate("Code_ShiftLocationStatement_Nothing"));
            }

            return help.ToString();
        }

        /// <summary>
        /// Claims the single shift-location resource whatever the mode.
        /// </summary>
        public override System.Guid[] GetResources(StatementInstance instance)
        {
            return new System.Guid[]
            {
                Resources.ShiftLocationResource.ResourceIdentifier
            };
        }
    }
}
