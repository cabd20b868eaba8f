using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.CSharp;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;
using CSharpContextLocations = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.CSharp.CSharpContextLocations;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB {
	/// <summary>
	/// Provides contextual locations for DotNet code completion and syntax auto complete.
	/// </summary>
	public static class VBContextLocations {

		#region Static Fields

		// Cache instances since they are immutable
		private static IDotNetContextLocation attributeContextLocation;

		private static IDotNetContextLocation commentContextLocation;

		private static IDotNetContextLocation documentationCommentContextLocation;

		private static IDotNetContextLocation expressionStartContextLocation;

		private static IDotNetContextLocation implicitLocalVariableTypeContextLocation;

		private static IDotNetContextLocation literalCharacterContextLocation;

		private static IDotNetContextLocation literalStringContextLocation;

		private static IDotNetContextLocation objectCreationExpressionTypeNameContextLocation;

		private static IDotNetContextLocation preprocessorDirectiveContextLocation;

		private static IDotNetContextLocation selectContextLocation;

        private static IDotNetContextLocation typeContextLocation;

        private static IDotNetContextLocation usingDirectiveAliasedNamespaceOrTypeContextLocation;

        private static IDotNetContextLocation usingDirectiveNamespaceOrTypeContextLocation;

		#endregion


		#region Static Properties

		/// <summary>
		/// Gets the contextual location to allow attributes.
		/// </summary>
		public static IDotNetContextLocation Attribute {
			get {
				// Each property builds its instance on first read and returns that same object
				// afterwards.
				if (attributeContextLocation == null) {
					attributeContextLocation = new CSharpContextLocations.AllowAttributeContextLocation();
				}

				return attributeContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation Comment {
			get {
				// Comment, DocumentationComment, ImplicitLocalVariableType, LiteralCharacter,
				// LiteralString and PreprocessorDirective all allow nothing. Each still keeps its
				// own field, so they are distinct objects rather than one shared instance.
				if (commentContextLocation == null) {
					commentContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return commentContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation DocumentationComment {
			get {
				if (documentationCommentContextLocation == null) {
					documentationCommentContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return documentationCommentContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow all.
		/// </summary>
		public static IDotNetContextLocation ExpressionStart {
			get {
				if (expressionStartContextLocation == null) {
					expressionStartContextLocation = new CSharpContextLocations.AllowAllContextLocation();
				}

				return expressionStartContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation ImplicitLocalVariableType {
			get {
				if (implicitLocalVariableTypeContextLocation == null) {
					// An implicitly typed local offers no suggestions here, even though a type
					// name could appear in that position.
					implicitLocalVariableTypeContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return implicitLocalVariableTypeContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation LiteralCharacter {
			get {
				if (literalCharacterContextLocation == null) {
					literalCharacterContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return literalCharacterContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation LiteralString {
			get {
				if (literalStringContextLocation == null) {
					literalStringContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return literalStringContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow constructors.
		/// </summary>
		public static IDotNetContextLocation ObjectCreationExpressionMemberName {
			get {
				// This returns the shared C# instance directly and keeps no cached field of its
				// own in this class.
				return CSharpContextLocations.ObjectCreationExpressionMemberName;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow constructors.
		/// </summary>
		public static IDotNetContextLocation ObjectCreationExpressionType {
			get {
				if (objectCreationExpressionTypeNameContextLocation == null) {
					objectCreationExpressionTypeNameContextLocation = new CSharpContextLocations.ObjectCreationExpressionTypeNameContextLocation();
				}

				return objectCreationExpressionTypeNameContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to disallow everything.
		/// </summary>
		public static IDotNetContextLocation PreprocessorDirective {
			get {
				if (preprocessorDirectiveContextLocation == null) {
					preprocessorDirectiveContextLocation = new CSharpContextLocations.AllowNoneContextLocation();
				}

				return preprocessorDirectiveContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow all.
		/// </summary>
		public static IDotNetContextLocation Select {
			get {
				if (selectContextLocation == null) {
					// Select allows everything, the same as ExpressionStart, but it is cached in a
					// separate instance.
					selectContextLocation = new CSharpContextLocations.AllowAllContextLocation();
				}

				return selectContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow namespaces and types.
		/// </summary>
		public static IDotNetContextLocation Type {
			get {
				if (typeContextLocation == null) {
					// This accepts any namespace or type as decided by the C# rules, with no
					// import-specific filtering.
					typeContextLocation = new CSharpContextLocations.AllowNamespaceOrTypeContextLocation();
				}

				return typeContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow namespaces and non-static, non-generic reference types.
		/// </summary>
		public static IDotNetContextLocation UsingDirectiveAliasedNamespaceOrType {
			get {
				if (usingDirectiveAliasedNamespaceOrTypeContextLocation == null) {
					// The import locations are defined in this class rather than taken from the C#
					// set, because their type filters differ.
					usingDirectiveAliasedNamespaceOrTypeContextLocation = new UsingDirectiveAliasedNamespaceOrTypeContextLocation();
				}

				return usingDirectiveAliasedNamespaceOrTypeContextLocation;
			}
		}

		/// <summary>
		/// Gets the contextual location to allow namespaces and non-generic reference types.
		/// </summary>
		public static IDotNetContextLocation UsingDirectiveNamespaceOrType {
			get {
				if (usingDirectiveNamespaceOrTypeContextLocation == null) {
					usingDirectiveNamespaceOrTypeContextLocation = new UsingDirectiveNamespaceOrTypeContextLocation();
				}

				return usingDirectiveNamespaceOrTypeContextLocation;
			}
		}

		#endregion
		
		/// <summary>
		/// Used after an aliased import. This accepts every namespace and only class, delegate,
		/// enumeration and structure definitions. Interfaces and any other kind are rejected.
		/// </summary>
		internal class UsingDirectiveAliasedNamespaceOrTypeContextLocation : IDotNetContextLocation {

			#region Methods

			/// <summary>
			/// Determines whether the specified result is allowed by the context.
			/// </summary>
			/// <param name="result">The result to evaluate.</param>
			/// <returns>
			/// true if the result is allowed by the context; otherwise, false.
			/// </returns>
			public bool IsAllowed(IResolverResult result) {
				// Namespaces are accepted before any type checks, with no further filtering. A
				// null result fails both this test and the type cast below, so it ends at false.
				if (result is INamespaceResolverResult) {
					return true;
				}

				ITypeResolverResult typeResult = result as ITypeResolverResult;
				if (typeResult != null) {
					// A type result whose Type is not an ITypeDefinition is rejected, even when
					// the result itself resolved.
					ITypeDefinition type = typeResult.Type as ITypeDefinition;
					if (type != null) {
						// Any kind not listed falls out of the switch to the final false.
						switch (type.Kind) {
							case TypeDefinitionKind.Class:
							case TypeDefinitionKind.Delegate:
							case TypeDefinitionKind.Enumeration:
							case TypeDefinitionKind.Structure:
								return true;
						}
					}
				}

				return false;
			}
			#endregion
		}

		/// <summary>
		/// Used after a plain import. This follows the same rules as the aliased location except
		/// that delegates are not accepted, so only class, enumeration and structure definitions
		/// pass besides namespaces.
		/// </summary>
		internal class UsingDirectiveNamespaceOrTypeContextLocation : IDotNetContextLocation {
			

			#region Methods

			/// <summary>
			/// Determines whether the specified result is allowed by the context.
			/// </summary>
			/// <param name="result">The result to evaluate.</param>
			/// <returns>
			/// true if the result is allowed by the context; otherwise, false.
			/// </returns>
			public bool IsAllowed(IResolverResult result) {
				// Namespaces are accepted before any type checks. A null result fails this test
				// and the cast below, so it ends at false.
				if (result is INamespaceResolverResult) {
					return true;
				}

				ITypeResolverResult typeResult = result as ITypeResolverResult;
				if (typeResult != null) {
					// A type result whose Type is not an ITypeDefinition is rejected.
					ITypeDefinition type = typeResult.Type as ITypeDefinition;
					if (type != null) {
						// Unlike the aliased location, Delegate is absent here, so delegate types
						// are filtered out after a plain import.
						switch (type.Kind) {
							case TypeDefinitionKind.Class:
							case TypeDefinitionKind.Enumeration:
							case TypeDefinitionKind.Structure:
								return true;
						}
					}
				}

				return false;
			}
			#endregion
		}
	}
}
