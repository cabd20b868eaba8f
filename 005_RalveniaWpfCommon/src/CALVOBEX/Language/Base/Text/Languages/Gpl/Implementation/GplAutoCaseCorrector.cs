using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Analysis.Implementation;
using ActiproSoftware.Text.Lexing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
    /// <summary>
    /// Represents a case corrector that corrects case of GPL keywords.
    /// </summary>
    /// <remarks>
    /// Keywords are cached for the entire class for efficiency.
    /// </remarks>
    public class GplAutoCaseCorrector : AutoCaseCorrector
    {
        /// <summary>
        /// This dictionary caches the mapping between the token identifier and the proper keyword text.
        /// </summary>
        private Dictionary<int, string> idToKeywordCache = null;

        /// <summary>
        /// Returns the proper keyword for a given token identifier.
        /// </summary>
        /// <param name="tokenId">The token identifier for which to return the keyword.</param>
        /// <returns>A string giving the keyword suitable for a language case correction.</returns>
        private string GetKeyword(int tokenId)
        {
            // The cache is created lazily on first use and belongs to this instance.
            if (this.idToKeywordCache == null)
            {
                this.idToKeywordCache = new Dictionary<int, string>();
            }

            // Each keyword description is looked up once per token id, then served from the cache.
            if (!this.idToKeywordCache.TryGetValue(tokenId, out string keyword))
            {
                keyword = new VBTokenId().GetDescription(tokenId);
                this.idToKeywordCache[tokenId] = keyword;
            }

            return keyword;
        }

        /// <summary>
        /// Gets the text used to correct the case of the specified token.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> that contains the token.</param>
        /// <param name="token">The <see cref="IToken"/> whose case is being corrected.</param>
        /// <returns>A <see cref="string"/> containing the text used to replace the token or <see langword="null"/> if no replacement is necessary.</returns>
        protected override string GetCaseCorrectText(ITextSnapshot snapshot, IToken token)
        {
            if (token == null)
            {
                return null;
            }

            int tokenId = token.Id;
            // Only keyword and preprocessor keyword tokens are corrected; every other token
            // returns null, which leaves the text as it is.
            if ((VBTokenId.IsKeywordClassificationType(tokenId)) ||
                (VBTokenId.IsPreprocessorKeywordClassificationType(tokenId)))
            {
                // Tokens without word-casing enabled are left unchanged even when they are
                // keywords.
                if (token is IMergableToken mergableToken && mergableToken.HasFlag(MergableLexerFlags.WordCasing))
                {
                    return this.GetKeyword(tokenId);
                }
            }

            return null;
        }
    }
}
