using System.Text;

namespace Ralvenia.Common.Communication.Util;

/// <summary>
/// Text log that keeps only its newest <c>maxLength</c> characters: new text is added at the
/// bottom and the oldest text is dropped from the top.
/// </summary>
public class BottomFillAutomaticStringBuffer {
    private readonly object lockObject = new object();
    private readonly StringBuilder builder = new StringBuilder();
    private readonly int maxLength;

    public BottomFillAutomaticStringBuffer(int maxLength) {
        this.maxLength = maxLength;
    }

    /// <summary>Adds text, followed by a line break when <paramref name="newLine"/> is set.</summary>
    public void Add(string text, bool newLine) {
        lock (lockObject) {
            builder.Append(text);
            if (newLine) {
                builder.AppendLine();
            }
            if (builder.Length > maxLength) {
                builder.Remove(0, builder.Length - maxLength);
            }
        }
    }

    public void Clear() {
        lock (lockObject) {
            builder.Clear();
        }
    }

    public override string ToString() {
        lock (lockObject) {
            return builder.ToString();
        }
    }
}
