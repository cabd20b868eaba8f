namespace Ralvenia.Common.Code.Statements.Standard.Vision.Data
{
    /// <summary>
    /// Argument identifiers of the focus fiducial statement, one member per argument of the same name.
    /// </summary>
    public static class FocusFiducial
    {
        /// <summary>
        /// These are const values, so C# copies them into each assembly that uses them. Changing an
        /// argument identifier needs those assemblies rebuilt.
        /// </summary>
        public const string CameraNumber = FocusFiducialStatement.Argument_CameraNumber;
        public const string SettlingTime = FocusFiducialStatement.Argument_SettlingTime;
        /// <summary>
        /// The Process and Tool members hold the FiducialVision and SharpnessVision argument
        /// identifiers.
        /// </summary>
        public const string FiducialProcess = FocusFiducialStatement.Argument_FiducialVisionProcess;
        public const string FiducialTool = FocusFiducialStatement.Argument_FiducialVisionTool;
        public const string SharpnessProcess = FocusFiducialStatement.Argument_SharpnessVisionProcess;
        public const string SharpnessTool = FocusFiducialStatement.Argument_SharpnessVisionTool;
        public const string ArucoNumber = FocusFiducialStatement.Argument_ArucoNumber;
        public const string SearchWindowSize = FocusFiducialStatement.Argument_SearchWindowSize;
        public const string SharpnessThreshold = FocusFiducialStatement.Argument_SharpnessThreshold;
        public const string MaximumIterations = FocusFiducialStatement.Argument_MaximumIterations;
        public const string Profile = FocusFiducialStatement.Argument_Profile;
        public const string UpdateLocation = FocusFiducialStatement.Argument_UpdateLocation;
        public const string Location = FocusFiducialStatement.Argument_Location;
    }
}
