namespace Ralvenia.Common.Code.Statements.Categories
{
    /// <summary>
    /// Language keys of the input argument categories under which the editor groups arguments.
    /// </summary>
    public static class StatementInputArgumentCategories
    {
        public const string Configuration = "Code_InputArgumentCategory_Configuration";
        public const string Operation = "Code_InputArgumentCategory_Operation";
    }
}
