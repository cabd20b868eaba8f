namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    /// Argument identifiers of the get stereo location statement, one member per argument of the same name.
    /// </summary>
    public static class GetStereoLocation
    {
        public const string LocationMode = GetStereoLocationStatement.Argument_LocationMode;
        public const string FiducialMode = GetStereoLocationStatement.Argument_FiducialMode;
        public const string VisionPlane = GetStereoLocationStatement.Argument_VisionPlane;
        public const string Offset = GetStereoLocationStatement.Argument_Offset;
        public const string Location = GetStereoLocationStatement.Argument_Location;
        public const string Frame = GetStereoLocationStatement.Argument_Frame;
    }
}
