namespace Ralvenia.Common.Code.Statements.Standard.Vision.Data
{
    /// <summary>
    /// Argument and output identifiers of the auto settings statement, one member per argument of the same name.
    /// </summary>
    public static class AutoAdjust
    {
        public const string CameraNumber = AutoSettingsStatement.Argument_CameraNumber;
        public const string GainThreshold = AutoSettingsStatement.Argument_GainThreshold;
        public const string ContrastThreshold = AutoSettingsStatement.Argument_ContrastThreshold;
        public const string AcquisitionTool = AutoSettingsStatement.Argument_AcquisitionTool;
        public const string WhiteLevel = AutoSettingsStatement.Output_WhiteLevel;
        public const string BlackLevel = AutoSettingsStatement.Output_BlackLevel;
        public const string Intensity = AutoSettingsStatement.Output_IntensityLevel;
        public const string Sharpness = AutoSettingsStatement.Output_Sharpness;
    }
}
