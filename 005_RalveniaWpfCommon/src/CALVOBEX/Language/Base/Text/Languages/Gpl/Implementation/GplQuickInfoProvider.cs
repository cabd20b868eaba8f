using System;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>The quick info (hover) provider of the robot language.</summary>
	public class GplQuickInfoProvider
	{
		public GplQuickInfoProvider(ILanguageService languageService)
		{
			this.LanguageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
		}

		/// <summary>Gets the language service that supplies the keyword texts.</summary>
		public ILanguageService LanguageService { get; }

		/// <summary>Gets or sets the lookup of the display lines (current values) for a variable name; may be <c>null</c>.</summary>
		public Func<string, string[]> VariableHover { get; set; }
	}
}
