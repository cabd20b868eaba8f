using System;
using ActiproSoftware.Text.Tagging;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation {

	/// <summary>
	/// Represents a token tagger for the VB programming language.
	/// </summary>
	public class VBTokenTagger : ActiproSoftware.Text.Tagging.Implementation.TokenTagger {

		// Fields
		private Languages.DotNet.IDotNetClassificationTypeProvider classificationTypes;

		/// <summary>
		/// Initializes a new instance of the <see cref="VBTokenTagger"/> class.
		/// </summary>
		/// <param name="document">The <see cref="ActiproSoftware.Text.ICodeDocument"/> that owns the tagger.</param>
		/// <param name="classificationTypes">The classification type provider that contains classification types for the tokens returned by the tagger.</param>
		/// <exception cref="ArgumentNullException"><paramref name="classificationTypes"/> is <see langword="null"/>.</exception>
		public VBTokenTagger(ActiproSoftware.Text.ICodeDocument document, Languages.DotNet.IDotNetClassificationTypeProvider classificationTypes)
			: base(document) {

			if (classificationTypes == null)
				throw new ArgumentNullException(nameof(classificationTypes));

			this.classificationTypes = classificationTypes;
		}

		/// <summary>
		/// When overridden in a derived class, returns the classification type for the specified token id.
		/// </summary>
		/// <param name="token">The token that needs to be classified.</param>
		/// <returns>
		/// A <see cref="ActiproSoftware.Text.IClassificationType"/> instance that identifies the token classification; otherwise, <see langword="null"/>.
		/// </returns>
		public override ActiproSoftware.Text.IClassificationType ClassifyToken(ActiproSoftware.Text.Lexing.IToken token) {
			// A null token skips every category and goes straight to the base classification.
			if (token != null) {
				// The checks run in this order, so a token id that falls in several categories
				// gets the first matching classification.
				int tokenId = token.Id;

				// Return a language keyword type classification for language keywords
				if (VBTokenId.IsKeywordClassificationType(tokenId))
					return classificationTypes.Keyword;

				// Return an identifier type classification for identifiers
				if (VBTokenId.IsIdentifierClassificationType(tokenId))
					return classificationTypes.Identifier;

				// Return a comment type classification for comments
				if (VBTokenId.IsCommentClassificationType(tokenId))
					return classificationTypes.Comment;

				// Return a string type classification for string literals
				if (VBTokenId.IsStringClassificationType(tokenId))
					return classificationTypes.String;

				// Return a number type classification for number literals
				if (VBTokenId.IsNumberClassificationType(tokenId))
					return classificationTypes.Number;

				// Return an XML documentation type classification for XML documentation comments
				if (VBTokenId.IsXmlDocumentationCommentClassificationType(tokenId))
					return classificationTypes.XmlDocumentationComment;

				// Return an XML documentation tag type classification for XML documentation tags
				if (VBTokenId.IsXmlDocumentationTagClassificationType(tokenId))
					return classificationTypes.XmlDocumentationTag;

				// Return a preprocessor keyword type classification for preprocessor directives.
				if (VBTokenId.IsPreprocessorKeywordClassificationType(tokenId))
					return classificationTypes.PreprocessorKeyword;

				// Return a VB XML literal type classification for XML literals
				if (VBTokenId.IsVBXmlLiteralClassificationType(tokenId))
					return classificationTypes.VBXmlLiteral;
			}

			// Ids in none of the categories above fall back to the base tagger's classification.
			return base.ClassifyToken(token);
		}
	}

	/// <summary>
	/// Provides taggers for the VB programming language.
	/// </summary>
	public class VBTokenTaggerProvider : ActiproSoftware.Text.Tagging.Implementation.TaggerProviderBase<VBTokenTagger>, ActiproSoftware.Text.Tagging.ICodeDocumentTaggerProvider {

		// Fields
		private Languages.DotNet.IDotNetClassificationTypeProvider classificationTypeProviderValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="VBTokenTaggerProvider"/> class.
		/// </summary>
		/// <param name="classificationTypeProvider">The global classification type provider for VB language documents.</param>
		public VBTokenTaggerProvider(Languages.DotNet.IDotNetClassificationTypeProvider classificationTypeProvider)
			: base() {
			if (classificationTypeProvider == null)
				throw new ArgumentNullException(nameof(classificationTypeProvider));

			this.classificationTypeProviderValue = classificationTypeProvider;
		}

		/// <summary>
		/// Creates a new tagger for the specified document and tag type.
		/// </summary>
		/// <typeparam name="T">The <see cref="ActiproSoftware.Text.Tagging.ITag"/> type of the tagger.</typeparam>
		/// <param name="document">The <see cref="ActiproSoftware.Text.ICodeDocument"/> that owns the tagger.</param>
		/// <returns>The tagger instance.</returns>
		public ActiproSoftware.Text.Tagging.ITagger<T> GetTagger<T>(ActiproSoftware.Text.ICodeDocument document) where T : ITag {
			// A tagger is created only when the requested ITagger<T> can hold a VBTokenTagger.
			// Otherwise null is returned.
			if ((document != null) && (typeof(ITagger<T>).IsAssignableFrom(typeof(VBTokenTagger)))) {
				// Create and invoke a factory that has state
				var factory = new TaggerFactory(this, document);
				// The key is always the ITagger<ITokenTag> type, whatever T is. Every compatible
				// request on a document therefore shares one tagger, and the factory runs only
				// when none is stored yet.
				return (ITagger<T>)(document.Properties.GetOrCreateSingleton<VBTokenTagger>(typeof(ActiproSoftware.Text.Tagging.ITagger<ActiproSoftware.Text.Tagging.ITokenTag>), factory.CreateTagger));
			}
			return null;
		}

		/// <summary>
		/// Represents a tagger factory that has state.
		/// </summary>
		private class TaggerFactory {

			// Fields
			private ActiproSoftware.Text.ICodeDocument documentValue;
			private VBTokenTaggerProvider providerValue;

			/// <summary>
			/// Initializes a new instance of the <see cref="TaggerFactory"/> class.
			/// </summary>
			/// <param name="provider">A <see cref="VBTokenTaggerProvider"/> to provide context.</param>
			/// <param name="document">An <see cref="ActiproSoftware.Text.ICodeDocument"/> to provide context.</param>
			internal TaggerFactory(VBTokenTaggerProvider provider, ActiproSoftware.Text.ICodeDocument document) {
				providerValue = provider;
				documentValue = document;
			}

			/// <summary>
			/// Creates a new <see cref="VBTokenTagger"/> instance.
			/// </summary>
			/// <returns>A new <see cref="VBTokenTagger"/> instance.</returns>
			public VBTokenTagger CreateTagger() {
				// A nested class may read the provider's private field, so the provider's
				// classification types are passed to each new tagger.
				return new VBTokenTagger(documentValue, providerValue.classificationTypeProviderValue);
			}
		}
	}
}
