using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>Finds the help topic (F1) for the word at an offset of a robot program.</summary>
	public class GplHelpResolverService
	{
		private readonly ILanguageService languageService;

		public GplHelpResolverService(ILanguageService languageService)
		{
			this.languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
		}

		/// <summary>
		/// Resolves the word at the offset to a help keyword: <c>Type.Member</c> for a member of a
		/// built-in type, the member name for a keyword function, <c>Type</c> for a type, or the
		/// language keyword itself. Returns whether a keyword was found.
		/// </summary>
		public bool ResolveToHelp(IEditorView view, TextSnapshotOffset snapshotOffset, out string target)
		{
			target = null;
			IDotNetContext context = new VBContextFactory().CreateContext(snapshotOffset, DotNetContextKind.Self);
			if (context != null)
			{
				ITypeMemberResolverResult memberResult = context.GetKeywordTypeDefinition().FirstOrDefault(r => r?.Member != null);
				IResolverResult result = (IResolverResult)memberResult ?? context.Resolve()?.Results.FirstOrDefault();
				if ((result is ITypeMemberResolverResult member) && (member.Member != null))
				{
					string typeName = member.Member.DeclaringType?.Name;
					target = (string.IsNullOrEmpty(typeName) || (typeName == GplSystemAssembly.KeywordType)) ? member.Member.Name : typeName + "." + member.Member.Name;
				}
				else if ((result is ITypeResolverResult typeResult) && (typeResult.Type != null))
					target = typeResult.Type.Name;
			}
			if (string.IsNullOrEmpty(target))
			{
				string word = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset)?.TokenText;
				if (!string.IsNullOrWhiteSpace(word) && GplKeywordContentProvider.DoesLanguageKeyExist(languageService, word))
					target = word;
			}
			return !string.IsNullOrEmpty(target);
		}
	}
}
