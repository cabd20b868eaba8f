namespace Ralvenia.Common.Core.Drawing.Primitives.Visuals
{
    /// <summary>
    /// A model read from a Wavefront (.obj) file; Data is the file path.
    /// </summary>
    public class WavefrontVisualObject : VisualObjectBase
    {
        private string data;

        public WavefrontVisualObject(string data, int order = 0)
            : base(order)
        {
            this.data = data;
        }

        public string Data { get => data; set => UpdateValue(value, ref data); }
    }
}
