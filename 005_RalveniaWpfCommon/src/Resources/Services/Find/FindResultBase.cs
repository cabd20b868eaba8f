namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
    /// <summary>
    /// Abstract base class to allow dervied classes to interact with the FindPresenter control.
    /// </summary>
    public abstract class FindResultBase
    {
        #region Public Properties
        /// <summary>
        /// The name of the source our result belongs to.
        /// </summary>
        public abstract string SourceName { get; }

        /// <summary>
        /// A decription of line or position for the given result.
        /// </summary>
        public abstract string LineText { get; }

        /// <summary>
        /// If the source of this find can be changed.
        /// </summary>
        public abstract bool CanChange { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Derived results supply source, line text and change rules through the abstract members.
        /// </summary>
        public FindResultBase()
        {
        }

        /// <summary>
        /// Used to revalidate the result.
        /// </summary>
        /// <returns>True if the result found is the same as the last time, otherwise false.</returns>
        /// <remarks>This is called before any replace or Go operation, because a result can become
        /// invalid when the user as altered text. For example if they search for an item then alter
        /// the text which causes the find result to be invalid. We call this before replacing to make
        /// sure we are byte perfect in any operation we perform.</remarks>
        public abstract bool Validate();
        #endregion
    }
}
