using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a region preprocessor directive.</summary>
	public class RegionPreprocessorDirective : PreprocessorDirective
	{
		/// <summary>
		/// Only the Id differs from PreprocessorDirective, and no children are added here.
		/// </summary>
		public override int Id => DotNetAstNodeId.RegionPreprocessorDirective;

	}
}
