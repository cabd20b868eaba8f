/*
 * Describes one statement input: its identifier, display text, data type, whether it is required,
 * and an optional selection helper, category, editor template name and constraint. The
 * constructors chain from the widest to the narrowest, and each one sets one more field, so any
 * field not passed stays null.
 */
using System;

namespace Ralvenia.Common.Code.Statements.Definition.Inputs
{
    public class InputArgumentDefinition
    {
        #region Properties
        public string Identifier { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public Type DataType { get; private set; }
        /// <summary>
        /// Optional helper that maps values to display strings and back; the five-argument
        /// constructor leaves it null.
        /// </summary>
        public InputArgumentSelectionListBase SelectionHelper { get; private set; }
        public bool IsRequired { get; private set; }
        public string Category { get; private set; }
        /// <summary>
        /// Names the editor template for the value (e.g. "InputSignal"); null uses the one for
        /// the data type.
        /// </summary>
        public string EditContext { get; set; }
        /// <summary>
        /// Unlike the fields above, this can be set after construction. No constructor sets it, so
        /// it stays null until assigned.
        /// </summary>
        public IInputArgumentConstraint Constraint { get; set; }
        #endregion

        #region Constructors
        public InputArgumentDefinition(
            string identifier,
            string displayName,
            string description,
            Type dataType,
            bool isRequired)
        {
            this.Identifier = identifier;
            this.DisplayName = displayName;
            this.Description = description;
            this.DataType = dataType;
            this.IsRequired = isRequired;
        }
        public InputArgumentDefinition(
            string identifier,
            string displayName,
            string description,
            Type dataType,
            InputArgumentSelectionListBase selectionHelper,
            bool isRequired): this(identifier, displayName, description, dataType, isRequired)
        {
            this.SelectionHelper = selectionHelper;
        }
        /// <summary>
        /// Category is assigned last, after the chained constructors have filled the other fields.
        /// This is the only constructor that sets it.
        /// </summary>
        public InputArgumentDefinition(
            string identifier,
            string displayName,
            string description,
            string category,
            Type dataType,
            InputArgumentSelectionListBase selectionHelper,
            bool isRequired): this(identifier, displayName, description, dataType, selectionHelper, isRequired)
        {
            this.Category = category;
        }
        #endregion
    }
}
