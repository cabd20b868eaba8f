using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
    /// <summary>
    /// Base class for any provider wanting to handle the find operation within the pane.
    /// </summary>
    /// <typeparam name="T"/>
    public abstract class FindProviderBase<T> : IFindProvider
        where T : FindDocumentPositionBase
    {
        #region Private Properties
        /// <summary>
        /// The position in our documents we are up to searching.
        /// </summary>
        /// <remarks>This will be the implementation type of FindDocumentPositionBase, i.e. why we are using typed delegates</remarks>
        protected T CurrentPosition { get; set; }
        #endregion
        #region Public Methods

        /// <summary>
        /// Determines if this provider can handle a try to perform either a find or replace in the provider.
        /// </summary>
        /// <param name="settings">The current find replace settings.</param>
        /// <returns>True to indiciate we are processing this, otherwise false.</returns>
        /// <remarks>If we don't return true the processing won't go any further.</remarks>
        public virtual bool CanProcess(FindReplaceSettings settings)
        {
            // Defaults return false, empty or null, so a derived provider takes part only in what
            // it overrides.
            return false;
        }

        /// <summary>
        /// Clears any logic part of our current position we have.
        /// </summary>
        /// <remarks>We call this when resetting the find process by the user changing the parameters, so we have to assume it was processing elsewhere.</remarks>
        public virtual void ClearPosition()
        {
        }

        /// <summary>
        /// Will determine true if this provider instance is handling searching.
        /// </summary>
        /// <returns>True if this provider instance is handling search, otherwise false.</returns>
        public virtual bool IsActive()
        {
            return false;
        }

        /// <summary>
        /// Performs a combined Find/Replace over all the results found.
        /// </summary>
        /// <param name="settings">The find/replace settings.</param>
        /// <returns>The results found.</returns>
        public virtual FindResultBase[] FindAll(FindReplaceSettings settings)
        {
            return new FindResultBase[0];
        }

        /// <summary>
        /// Performs a Find for the next entry in a series of find entries.
        /// </summary>
        /// <param name="settings"/>
        /// <returns>The result of the find if found.</returns>
        public virtual FindResultBase FindNext(FindReplaceSettings settings)
        {
            return null;
        }

        /// <summary>
        /// Determines if a provider can handle the given document position.
        /// </summary>
        /// <param name="documentPosition">A document position.</param>
        /// <returns>True if the provider can handle the position otheriwse false.</returns>
        /// <remarks>
        /// Works on a type check from T.
        /// </remarks>
        public bool CanHandlePosition(FindDocumentPositionBase documentPosition)
        {
            // A null position is never handled, because the is test is false for null.
            return documentPosition is T;
        }
        #endregion

        #region IFindProvider Members
        /// <summary>
        /// Applys a document position to our CurrentPosition Property.
        /// </summary>
        /// <param name="documentPosition">A document position.</param>
        public virtual void ApplyPosition(FindDocumentPositionBase documentPosition)
        {
            // A position of another type becomes null instead of throwing, which clears the
            // current position.
            CurrentPosition = documentPosition as T ;
        }

        /// <summary>
        /// Performs a Find for the next entry in a series of find entries, 
        /// allows injection of position to support delegated search
        /// </summary>
        /// <param name="settings">The find/replace settings.</param>
        /// <param name="findPosition">Optional position context to search within.</param>
        /// <returns>The result of the find if found.</returns>
        public virtual FindResultBase FindNext(FindReplaceSettings settings, T findPosition)
        {
            // T-typed overload that lets a caller supply a starting position to search from.
            return null;
        }

        /// <summary>
        /// Sorts the list with the best chance (if any) of reliable replacement.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns>Array sorted for replace operations.</returns>
        public abstract FindResultBase[] SortForReplace(FindResultBase[] results);
        #endregion
    }
}
