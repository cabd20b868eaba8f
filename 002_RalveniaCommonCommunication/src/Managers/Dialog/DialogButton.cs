using System.Text;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Dialog
{
    /// <summary>
    /// Represents an operator dialog button.
    /// </summary>
    public class DialogButton : NotifierBase
    {
        /// <summary>
        /// Gets the button label.
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// Gets the button response value.
        /// </summary>
        public int Response { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogButton"/> class with the specified label and response value.
        /// </summary>
        public DialogButton(string label, int response)
        {
            // Tags are removed once, at construction, so Label never contains markup.
            this.Label = RemoveHtmlTags(label);
            this.Response = response;
        }

        // Note: In some devices, the button label may containt HTML tags. Removing them is a quick unelegant solution.
        private string RemoveHtmlTags(string label)
        {
            // Text between '<' and '>' is dropped, and the brackets are dropped too. For example,
            // "<b>OK</b>" becomes "OK". A '>' with no opening '<' is also dropped.
            var builder = new StringBuilder();
            bool inTag = false;
            // A null label throws here.
            for (int i = 0; i < label.Length; i++)
            {
                if (label[i] == '<') inTag = true;
                else if (label[i] == '>') inTag = false;
                else if (!inTag) builder.Append(label[i]);
            }
            return builder.ToString();
        }
    }
}
