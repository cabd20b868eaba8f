namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
    /// <summary>
    /// Argument identifiers of the load vision project statement, one member per argument of the same name.
    /// </summary>
    public static class LoadVisionProject
    {
        public const string Mode = LoadVisionProjectStatement.Argument_Mode;
        public const string ExistingProject = LoadVisionProjectStatement.Argument_ExistingProject;
        public const string Variable = LoadVisionProjectStatement.Argument_Variable;
        public const string NamedProject = LoadVisionProjectStatement.Argument_NamedProject;
    }
}
