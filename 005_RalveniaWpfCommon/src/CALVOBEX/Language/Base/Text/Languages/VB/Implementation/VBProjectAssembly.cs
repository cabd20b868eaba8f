using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>The project assembly of Visual Basic source files: names compare without case and are resolved by <see cref="VBResolver"/>.</summary>
	public class VBProjectAssembly : ProjectAssembly
	{
		private IResolver resolver;

		/// <summary>Initializes a new instance with the assembly name.</summary>
		public VBProjectAssembly(string name) : base(name) { }

		protected override bool IsLanguageCaseSensitive => false;

		public override IResolver Resolver => resolver ??= new VBResolver(this);
	}
}
