using System.Collections.Generic;

namespace Ralvenia.Common.Code.Generation
{
    /// <summary>
    /// The code lines of one segment, in order. Lines may hold variable tokens until the sequence
    /// generator replaces them.
    /// </summary>
    public class GplCodeLineCollection
    {
        private readonly List<string> lines = new List<string>();

        public int Count => lines.Count;

        public string[] Lines => lines.ToArray();

        public string this[int index]
        {
            get => lines[index];
            set => lines[index] = value;
        }

        public void Add(string line)
        {
            lines.Add(line);
        }
    }
}
