namespace Ralvenia.Common.Code.DataTypes.Sequence.States
{
    /// <summary>
    /// Where a transition's arrow leaves or meets a state in the sequence graph; stored in the
    /// transitions' DisplaySource and DisplaySink.
    /// </summary>
    public static class SequenceStateDisplayModel
    {
        public const int Center = 0;
        public const int Top = 1;
        public const int Right = 2;
        public const int Bottom = 3;
        public const int Left = 4;
    }
}
