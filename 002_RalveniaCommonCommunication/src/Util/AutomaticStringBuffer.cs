using System.Text;

namespace Ralvenia.Common.Communication.Util;

/// <summary>
/// Text log built line by line; with <c>newestFirst</c> set each new line goes on top, so the
/// latest message is read first.
/// </summary>
public class AutomaticStringBuffer {
    private readonly object lockObject = new object();
    private readonly StringBuilder builder = new StringBuilder();
    private readonly bool newestFirst;

    public AutomaticStringBuffer(bool newestFirst) {
        this.newestFirst = newestFirst;
    }

    public void AddLine(string text) {
        lock (lockObject) {
            if (newestFirst) {
                builder.Insert(0, text + System.Environment.NewLine);
            } else {
                builder.AppendLine(text);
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
