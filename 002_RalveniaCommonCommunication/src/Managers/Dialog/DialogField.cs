using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Dialog
{
    /// <summary>
    /// Represents an operator dialog field.
    /// </summary>
    public class DialogField : NotifierBase
    {
        private string fieldValue;

        /// <summary>
        /// Gets the field label.
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// Gets or sets the field value.
        /// </summary>
        public string Value
        {
            get { return this.fieldValue; }
            set { this.UpdateValue(value, ref this.fieldValue, "Value"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogField"/> class with the specified label and value.
        /// </summary>
        public DialogField(string label, string value)
        {
            // Label is set once here and never changes.
            this.Label = label;
            // Assigning through the Value setter raises a "Value" change notification during
            // construction.
            this.Value = value;
        }
    }
}
