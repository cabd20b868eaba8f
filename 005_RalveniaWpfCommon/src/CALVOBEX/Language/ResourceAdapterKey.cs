namespace Ralvenia.Wpf.Common.CALVOBEX.Language
{
	/// <summary>
	/// Names the editor texts looked up through <see cref="ResourceAdapter"/>; each is read as the
	/// language text <c>CALVOBEX_ActiproSyntaxEditor_</c> followed by the key name.
	/// </summary>
	public enum ResourceAdapterKey
	{
		IntelliPromptPopupContentVBAnonymousType,
		IntelliPromptPopupContentVBCodeSnippetPrefix,
		IntelliPromptPopupContentVBDeprecated,
		IntelliPromptPopupContentVBExtensionPrefix,
		IntelliPromptPopupContentVBIn,
		IntelliPromptPopupContentVBLocalRangeVariable,
		IntelliPromptPopupContentVBLocalVariable,
		IntelliPromptPopupContentVBParameterPrefix,
		IntelliPromptPopupContextVBKeyword,
		VBInterfaceMemberSpecifierErrorAlias,
		VBParseErrorAttributeArgumentOrder,
		VBParseErrorCharSetInvalid,
		VBParseErrorGlobalAttributeOrder,
		VBParseErrorImportsStatementOrder,
		VBParseErrorModifierInvalid,
		VBParseErrorOptionNameInvalid,
		VBParseErrorOptionStatementOrder,
		VBParseErrorOptionValueInvalid,
	}
}
