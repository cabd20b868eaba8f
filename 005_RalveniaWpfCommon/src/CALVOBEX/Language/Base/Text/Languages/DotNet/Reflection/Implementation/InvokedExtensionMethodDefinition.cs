namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents an invoked .NET Framework extension method that has been wrapped to appear as if declared in the type
	/// that it is extending.
	/// </summary>
	internal class InvokedExtensionMethodDefinition : WrappedTypeMemberDefinitionBase
	{
		#region Private Fields

		private ITypeDefinition extensionType;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="InvokedExtensionMethodDefinition"/> class.
		/// </summary>
		/// <param name="wrappedMemberDef">The <see cref="ITypeMemberDefinition"/> to wrap and invert into an invoked extension method.</param>
		/// <param name="extensionType">The type that will be extended/added.</param>
		public InvokedExtensionMethodDefinition(ITypeMemberDefinition wrappedMemberDef, ITypeDefinition extensionType)
			: base(wrappedMemberDef)
		{
			this.extensionType = extensionType;
		}

		#endregion

		#region WrappedTypeMemberDefinitionBase Implementation

		/// <summary>
		/// Exposes the type the method is presented on. The wrapped static method's own declaring
		/// type is left unchanged.
		/// </summary>
		public override ITypeDefinition ExtensionType
		{
			get { return this.extensionType; }
		}

		public override string ToString()
		{
			// Used only for display and debugging. The name comes from the wrapped member through
			// the base class.
			return "InvokedExtensionMethodDefinition[Name=" + this.Name + "]";
		}

		#endregion
	}
}
