using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet {
	/// <summary>
	/// Provides service locator extensions for .NET syntax languages.
	/// </summary>
	public static class DotNetSyntaxLanguageExtensions {

		/// <summary>
		/// Gets the documentation comment auto-completer for the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <returns>The documentation comment auto-completer, if one is registered for the language.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static IDocumentationCommentAutoCompleter GetDocumentationCommentAutoCompleter(this ISyntaxLanguage language) {
			// Only the language is checked here. The service itself may be absent.
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			return language.GetService<IDocumentationCommentAutoCompleter>();
		}

		/// <summary>
		/// Registers the specified documentation comment auto-completer with the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <param name="value">The documentation comment auto-completer to register.</param>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static void RegisterDocumentationCommentAutoCompleter(this ISyntaxLanguage language, IDocumentationCommentAutoCompleter value) {
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			// The generic type is inferred from the parameter as
			// IDocumentationCommentAutoCompleter. The service is therefore stored under the
			// interface key that GetService and UnregisterService use.
			language.RegisterService(value);
		}

		/// <summary>
		/// Unregisters the documentation comment auto-completer from the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static void UnregisterDocumentationCommentAutoCompleter(this ISyntaxLanguage language) {
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			// Removes by the same interface key used at registration.
			language.UnregisterService<IDocumentationCommentAutoCompleter>();
		}

		/// <summary>
		/// Gets the project implementation for the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <returns>The project implementation, if one is registered for the language.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IProjectAssembly GetProjectAssembly(this ISyntaxLanguage language) {
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			return language.GetService<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IProjectAssembly>();
		}

		/// <summary>
		/// Registers the specified project implementation with the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <param name="value">The project implementation to register.</param>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static void RegisterProjectAssembly(this ISyntaxLanguage language, Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IProjectAssembly value) {
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			// Registration is keyed by IProjectAssembly, the declared parameter type, so it
			// matches the lookup in GetProjectAssembly.
			language.RegisterService(value);
		}

		/// <summary>
		/// Unregisters the project implementation from the language.
		/// </summary>
		/// <param name="language">The syntax language.</param>
		/// <exception cref="ArgumentNullException"><paramref name="language"/> is <see langword="null"/>.</exception>
		public static void UnregisterProjectAssembly(this ISyntaxLanguage language) {
			if (language == null)
				throw new ArgumentNullException(nameof(language));

			language.UnregisterService<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IProjectAssembly>();
		}
	}
}
