namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    /// Argument identifiers of the get vision location statement, one member per argument of the same name.
    /// </summary>
    public static class GetVisionLocation
    {
        public const string LocationMode = GetVisionLocationStatement.Argument_LocationMode;
        public const string Offset = GetVisionLocationStatement.Argument_Offset;
        public const string Location = GetVisionLocationStatement.Argument_Location;
        public const string Frame = GetVisionLocationStatement.Argument_Frame;
    }
}
