/*
 * Describes the slot-refinement statement, whose work is split over the depth, width and height
 * axes. The constructor registers fourteen inputs and one integer output. Three boolean toggles
 * choose the axes and a fourth, RecordRefinedPosition, controls the output location.
 * IsInputArgumentVisible hides each axis's force and distance inputs when its toggle is off,
 * StatementArgumentText lists the chosen axes, and GetResources names the resources to include.
 * RefineSlotValidator checks RefinedLocation only when RecordRefinedPosition is set, which matches
 * the visibility rule here.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.General.Resources;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Code.Statements.Standard.Force
{
    public class RefineSlotStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_RefineSlot";

        /// <summary>
        /// Each axis toggle gates its own force and distance inputs in IsInputArgumentVisible and
        /// adds one axis name to the summary text.
        /// </summary>
        public const string Argument_RefineDepth = "RefineDepth";
        public const string Argument_RefineWidth = "RefineWidth";
        public const string Argument_RefineHeight = "RefineHeight";
        public const string Argument_DepthForce = "DepthForce";
        public const string Argument_WidthForce = "WidthForce";
        public const string Argument_HeightForce = "HeightForce";
        public const string Argument_RecordRefinedPosition = "RecordRefinedPosition";
        public const string Argument_Profile = "Profile";
        public const string Argument_SearchDelay = "SearchDelay";
        public const string Argument_MaxDepthDistance = "MaxDepthDistance";
        public const string Argument_MaxWidthDistance = "MaxWidthDistance";
        public const string Argument_MaxHeightDistance = "MaxHeightDistance";
        /// <summary>
        /// Stored under "Retract", the same key MoveToTouchStatement uses. Only the depth axis has
        /// a retract distance.
        /// </summary>
        public const string Argument_DepthRetractDistance = "Retract";      
        public const string Argument_RefinedLocation = "RefinedLocation";
        /// <summary>
        /// Lookups use the value "WasFound", which is registered as an int output.
        /// </summary>
        public const string Output_WasFound = "WasFound";

        public RefineSlotStatement(ILanguageService languageService) :
            
            base(languageService, Statement_Identifier, "Code_RefineSlotStatement_DisplayName", "Code_RefineSlotStatement_Description")
        {

            Category = Translate("Code_StatementCategory_Force");

            this.AddInputArgument<bool>(
                Argument_RefineDepth,
                "Code_RefineSlotStatement_Argument_RefineDepth",
                "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<bool>(
                Argument_RefineWidth,
                "Code_RefineSlotStatement_Argument_RefineWidth",
                "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<bool>(
                Argument_RefineHeight,
                "Code_RefineSlotStatement_Argument_RefineHeight",
                "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<double>(
                Argument_DepthForce,
                "Code_RefineSlotStatement_Argument_DepthForce",
                "Code_InputArgumentCategory_Thresholds",
                true);

            this.AddInputArgument<double>(
                Argument_WidthForce,
                "Code_RefineSlotStatement_Argument_WidthForce",
                "Code_InputArgumentCategory_Thresholds",
                true);
            
            this.AddInputArgument<double>(
                Argument_HeightForce,
                "Code_RefineSlotStatement_Argument_HeightForce",
                "Code_InputArgumentCategory_Thresholds",
                true);
            
            this.AddInputArgument<bool>(
                Argument_RecordRefinedPosition,
                "Code_RefineSlotStatement_Argument_RecordRefinedPosition",
                "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<GplProfileLink>(
                Argument_Profile,
                "Code_RefineSlotStatement_Argument_Profile",
                "Code_InputArgumentCategory_Operation",
                true);

            // SearchDelay is an int input with no visibility rule, so it is shown whichever axes
            // are chosen.
            this.AddInputArgument<int>(
                Argument_SearchDelay,
                "Code_RefineSlotStatement_Argument_SearchDelay",
                "Code_InputArgumentCategory_Operation",
                true);

            // Inputs are registered in a different order from the constant declarations: the depth
            // retract distance comes right after the maximum depth distance and before the width
            // and height distances.
            this.AddInputArgument<double>(
                Argument_MaxDepthDistance,
                "Code_RefineSlotStatement_Argument_MaxDepthDistance",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddInputArgument<double>(
                Argument_DepthRetractDistance,
                "Code_RefineSlotStatement_Argument_DepthRetractDistance",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddInputArgument<double>(
                Argument_MaxWidthDistance,
                "Code_RefineSlotStatement_Argument_MaxWidthDistance",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddInputArgument<double>(
                Argument_MaxHeightDistance,
                "Code_RefineSlotStatement_Argument_MaxHeightDistance",
                "Code_InputArgumentCategory_Operation",
                true);

            // The only input with a false final flag, placed in the output category. It is shown
            // and validated only when RecordRefinedPosition is true.
            this.AddInputArgument<GplLocationLink>(
                Argument_RefinedLocation,
                "Code_RefineSlotStatement_Argument_RefinedLocation",
                "Code_InputArgumentCategory_Output",
                false);

            this.AddOutputArgument<int>(
                Output_WasFound,
                "Code_RefineSlotStatement_Output_WasFound");
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // This initial false is always replaced, because every branch of the switch, the
            // default included, assigns visible.
            var visible = false;

            // A C# string switch compares ordinally, so an identifier that differs only in case
            // falls to the default and is shown.
            switch (argumentIdentifier)
            {
                case Argument_MaxDepthDistance:
                case Argument_DepthRetractDistance:
                case Argument_DepthForce:
                    // The three depth inputs, maximum depth distance, retract distance and depth
                    // force, all follow RefineDepth.
                    visible = instance.GetInputArgument<bool>(Argument_RefineDepth);
                    break;


                case Argument_MaxWidthDistance:
                case Argument_WidthForce:
                    visible = instance.GetInputArgument<bool>(Argument_RefineWidth);
                    break;

                case Argument_MaxHeightDistance:
                case Argument_HeightForce:
                    visible = instance.GetInputArgument<bool>(Argument_RefineHeight);
                    break;

                case Argument_RefinedLocation:
                    visible = instance.GetInputArgument<bool>(Argument_RecordRefinedPosition);
                    break;

                // The toggles, Profile, SearchDelay and any identifier not listed above are always
                // shown.
                default:
                    visible = true;
                    break;
            }

            return visible;
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var refineDepth = instance.GetInputArgument<bool>(Argument_RefineDepth);
            var refineWidth = instance.GetInputArgument<bool>(Argument_RefineWidth);
            var refineHeight = instance.GetInputArgument<bool>(Argument_RefineHeight);
           
            // Axis names are added in the fixed order depth, width, height, whatever order the
            // toggles were switched on.
            var axisList = new List<string>();
            
            if (refineDepth)
            {
                axisList.Add(Translate("Code_RefineSlotStatement_Depth"));
            }

            if (refineWidth)
            {
                axisList.Add(Translate("Code_RefineSlotStatement_Width"));
            }

            if (refineHeight)
            {
                axisList.Add(Translate("Code_RefineSlotStatement_Height"));
            }

            // The names are joined with a comma and a space. With depth and height on and width
            // off, the result is the Depth and Height translations separated by ", ". With no axis
            // chosen, the summary is an empty string.
            return string.Join(", ", axisList.ToArray());
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Shares the seven general and force resources with the other force statements;
            // RefineSlotResource is the eighth.
            return new Guid[]
            {
                LibraryFunctionsResource.ResourceIdentifier,
                ComplianceResource.ResourceIdentifier,
                FilterResource.ResourceIdentifier,
                ForceControlResource.ResourceIdentifier,
                ForceGraphicsResource.ResourceIdentifier,
                Matrix3x3Resource.ResourceIdentifier,
                Vector3Resource.ResourceIdentifier,
                RefineSlotResource.ResourceIdentifier
            };
        }
    }
}
