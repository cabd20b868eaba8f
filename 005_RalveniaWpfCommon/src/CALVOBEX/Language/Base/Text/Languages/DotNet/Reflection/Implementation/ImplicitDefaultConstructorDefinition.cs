namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents a straight <see cref="ConstructorDefinition"/> that is an implicitly declared default constructor.
	/// </summary>
	internal class ImplicitDefaultConstructorDefinition : ConstructorDefinition
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ImplicitDefaultConstructorDefinition"/> class.
		/// </summary>
		/// <param name="declaringType">The type the constructor is declared on.</param>
		public ImplicitDefaultConstructorDefinition(ITypeDefinition declaringType)
		{
			// Nothing is taken from metadata. It is always public, with no parameters and the CLR
			// constructor name.
			this.declaringType = declaringType;
			this.flags = Flags.IsConstructor | Flags.IsPublic;
			this.name = ".ctor";
		}

		#endregion

		#region Public Properties

		public override bool IsImplicitDefaultConstructor
		{
			get { return true; }
		}

		#endregion
	}
}
