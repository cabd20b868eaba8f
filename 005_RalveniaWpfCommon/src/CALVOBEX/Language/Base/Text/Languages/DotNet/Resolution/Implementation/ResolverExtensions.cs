/*
 * Extension helpers for .NET name resolution. They test whether an expression's offsets cover a
 * text range, and they build global qualified names for type declarations by walking up the AST.
 * They also format namespace names and generic names with a backtick arity suffix, find a node's
 * source key and position, and build IEnumerable and IGrouping type references.
 * GetAstQualifiedName calls GetAstSimpleNameWithGenericTypeParameterCount once for the declaration
 * and once for each enclosing type. The three IsIdenticalSimpleNameAndTypeName overloads detect an
 * instance field, property, constant or enumeration member whose name matches its own type's name;
 * the overload that takes a simple name first narrows to member-access targets. The class holds no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	internal static class ResolverExtensions
	{
		/// <summary>
		/// Returns false when the node is null or lacks either offset; otherwise builds a range
		/// from start to end offset and defers to TextRange.Contains.
		/// </summary>
		public static bool ContainsTextRange(this Ast.Implementation.Expression expressionAstNode, TextRange textRange)
		{
			if ((expressionAstNode != null))
			{
				if (expressionAstNode.StartOffset.HasValue)
				{
					if (expressionAstNode.EndOffset.HasValue)
					{
						return new TextRange(expressionAstNode.StartOffset.Value, expressionAstNode.EndOffset.Value).Contains(textRange);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Builds the name innermost first, then prepends outer levels. For class Inner&lt;T&gt;
		/// inside class Outer inside namespace A.B, it starts as [Inner`1], becomes [Outer,
		/// Inner`1], then [A, B, Outer, Inner`1]. Returns null when the declaration yields no
		/// simple name.
		/// </summary>
		public static QualifiedName GetAstQualifiedName(this TypeDeclaration typeDecl)
		{
			SimpleName simpleName = typeDecl.GetAstSimpleNameWithGenericTypeParameterCount();
			if ((simpleName != null))
			{
				QualifiedName result = new QualifiedName();
				result.IsGlobal = true;
				result.Identifiers.Add(simpleName);

				// Walk up the parents adding any type declarations, namespace declarations, etc. in reverse order
				IAstNode curParent = typeDecl.Parent;
				while ((curParent != null))
				{
					switch (curParent.Id)
					{
						case AstNodeID.NamespaceDeclaration:
							NamespaceDeclaration namespaceDecl = (curParent as NamespaceDeclaration);
							if (((namespaceDecl != null) && (namespaceDecl.Name != null) && namespaceDecl.Name.HasIdentifiers))
							{
								IList<SimpleName> identifiers = namespaceDecl.Name.Identifiers;
								if ((identifiers != null))
								{
									// Walks backwards so that inserting each identifier at index 0
									// keeps the namespace's own order: for A.B, B goes in first
									// and A lands before it.
									for (int i = (identifiers.Count - 1); (i >= 0); i--)
									{
										result.Identifiers.Insert(0, identifiers[i]);
									}
								}
							}
							break;
						// Only class, interface and structure parents add a segment; members,
						// compilation units and other parent kinds fall to the default case and
						// are passed over.
						case AstNodeID.ClassDeclaration:
						case AstNodeID.InterfaceDeclaration:
						case AstNodeID.StructureDeclaration:
							TypeDeclaration typeDeclaration = (curParent as TypeDeclaration);
							if ((typeDeclaration != null))
							{
								simpleName = typeDeclaration.GetAstSimpleNameWithGenericTypeParameterCount();
								if ((simpleName != null))
								{
									result.Identifiers.Insert(0, simpleName);
								}
							}
							break;
						default:
							break;
					}
					curParent = curParent.Parent;
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// Appends a backtick and the type parameter count, so a class List with one parameter
		/// gives "List`1", while a non-generic type keeps its plain name. Each declaration kind is
		/// tested separately because HasTypeParameters and TypeParameters are read from the
		/// concrete type; any other kind returns the name unchanged. Returns null when the
		/// declaration or its name is null.
		/// </summary>
		public static SimpleName GetAstSimpleNameWithGenericTypeParameterCount(this TypeDeclaration typeDecl)
		{
			if (((typeDecl != null) && (typeDecl.Name != null)))
			{
				SimpleName result = new SimpleName
				{
					Text = typeDecl.Name.Text,
				};
				ClassDeclaration classDecl = (typeDecl as ClassDeclaration);
				if ((classDecl != null))
				{
					if (classDecl.HasTypeParameters)
					{
						result.Text = result.Text + "`" + classDecl.TypeParameters.Count.ToString();
					}
					return result;
				}
				InterfaceDeclaration interfaceDecl = (typeDecl as InterfaceDeclaration);
				if ((interfaceDecl != null))
				{
					if (interfaceDecl.HasTypeParameters)
					{
						result.Text = result.Text + "`" + interfaceDecl.TypeParameters.Count.ToString();
					}
					return result;
				}
				StructureDeclaration structDecl = (typeDecl as StructureDeclaration);
				if ((structDecl != null))
				{
					if (structDecl.HasTypeParameters)
					{
						result.Text = result.Text + "`" + structDecl.TypeParameters.Count.ToString();
					}
					return result;
				}
				DelegateDeclaration delegateDecl = (typeDecl as DelegateDeclaration);
				if (((delegateDecl != null) && delegateDecl.HasTypeParameters))
				{
					result.Text = result.Text + "`" + delegateDecl.TypeParameters.Count.ToString();
				}
				return result;
			}
			return null;
		}
		/// <summary>
		/// Joins identifier texts with dots and skips null entries, so [System, Collections] gives
		/// "System.Collections". A null name or null identifier list gives an empty string, not
		/// null.
		/// </summary>
		public static string GetNamespaceName(this IQualifiedName qualifiedName)
		{
			StringBuilder result = new StringBuilder();
			if ((qualifiedName != null))
			{
				IList<ISimpleName> simpleNames = qualifiedName.Identifiers;
				if ((simpleNames != null))
				{
					foreach (ISimpleName simpleName in simpleNames)
					{
						if ((simpleName != null))
						{
							if ((result.Length > 0))
							{
								result.Append(".");
							}
							result.Append(simpleName.Text);
						}
					}
				}
			}
			return result.ToString();
		}
		/// <summary>
		/// Needs both a parent and a non-empty source key. The selection is a zero-length range at
		/// the parent's start offset, not the node's own. When the parent has no start offset, the
		/// selection is TextRange.Deleted.
		/// </summary>
		public static ISourceFileLocation GetSourceFileLocation(this AstNodeBase astNode)
		{
			if ((astNode != null))
			{
				IAstNode parent = astNode.Parent;
				if ((parent != null))
				{
					string sourceKey = astNode.GetSourceKey();
					if (!String.IsNullOrEmpty(sourceKey))
					{
						TextRange selection = (parent.StartOffset.HasValue ? new TextRange(parent.StartOffset.Value) : TextRange.Deleted);
						return new Reflection.Implementation.SourceFileLocation(sourceKey, selection, null);
					}
				}
			}
			return null;
		}
		public static string GetSourceKey(this AstNodeBase astNode)
		{
			// Returns null when the tree's root is not a CompilationUnit.
			CompilationUnit compilationUnit = (astNode.Root as CompilationUnit);
			if ((compilationUnit == null))
			{
				return null;
			}
			return compilationUnit.SourceKey;
		}
		/// <summary>
		/// Takes the arity from the type argument count, so Dictionary with two arguments gives
		/// "Dictionary`2"; with no arguments the plain text is returned.
		/// </summary>
		public static string GetTypeName(this ISimpleName simpleName)
		{
			if ((simpleName != null))
			{
				if (((simpleName.TypeArguments != null) && (simpleName.TypeArguments.Count > 0)))
				{
					return (simpleName.Text + ("`" + simpleName.TypeArguments.Count.ToString()));
				}
				return simpleName.Text;
			}
			return null;
		}
		public static bool IsSystemVoid(this ITypeDefinition typeDef)
		{
			// Compares Name and Namespace with ordinary, case-sensitive string equality.
			return ((typeDef != null) && (typeDef.Name == "Void") && (typeDef.Namespace == "System"));
		}
		/// <summary>
		/// Returns true only when all of these hold: the result is an instance, the original
		/// request is a bare simple name, and a resolver is present. The result must also be a
		/// field, property, constant or enumeration member. Finally, its name must equal its type's
		/// name under the resolver's AreStringsEqual, as in a property Color of type Color.
		/// </summary>
		public static bool IsIdenticalSimpleNameAndTypeName(this IResolverResult result, ResolverData resolverData)
		{
			if (((result != null) && result.TypeIsInstance && ((resolverData != null) && (resolverData.OriginalRequest != null) && (resolverData.OriginalRequest.Expression != null) && (resolverData.OriginalRequest.Expression.Id == AstNodeID.SimpleName)) && (resolverData.Resolver != null)))
			{
				// Type members qualify only when they are fields or properties; methods, events
				// and other kinds return false.
				switch (result.Kind)
				{
					case ResolverResultKind.TypeMember:
						ITypeMemberResolverResult typeMemberResult = (result as ITypeMemberResolverResult);
						if (((typeMemberResult == null) || (typeMemberResult.Member == null)))
						{
							return false;
						}
						switch (typeMemberResult.Member.Kind)
						{
							case TypeMemberDefinitionKind.Field:
							case TypeMemberDefinitionKind.Property:
								break;
							default:
								return false;
						}
						break;
					case ResolverResultKind.Constant:
					case ResolverResultKind.EnumerationMember:
						break;
					default:
						return false;
				}
				// A type definition decides the answer by itself, even when the names differ. The
				// single-identifier qualified-name check is reached only when the type is not a
				// definition or the cast fails.
				ITypeReference resultTypeRef = result.Type;
				if (resultTypeRef != null)
				{
					if (resultTypeRef.IsTypeDefinition)
					{
						ITypeDefinition typeDef = (resultTypeRef as ITypeDefinition);
						if ((typeDef != null))
						{
							return resolverData.Resolver.AreStringsEqual(typeDef.Name, result.Name);
						}
					}
					// Multi-part qualified names are not compared, so a type written as A.Color
					// never matches.
					if (((resultTypeRef.QualifiedName != null) && resultTypeRef.QualifiedName.HasIdentifiers && (resultTypeRef.QualifiedName.Identifiers.Count == 1)))
					{
						ISimpleName simpleName = resultTypeRef.QualifiedName.Identifiers[0];
						if ((simpleName != null))
						{
							return resolverData.Resolver.AreStringsEqual(simpleName.Text, result.Name);
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Applies only when the simple name is the AST node on the left of a member access, such
		/// as Color in Color.Red. The target check uses reference identity, not name equality.
		/// </summary>
		public static bool IsIdenticalSimpleNameAndTypeName(this ResolverScopeManager.IScopeItem scopeItem, ISimpleName simpleName, ResolverData resolverData)
		{
			if (((scopeItem != null) && scopeItem.IsInstance.GetValueOrDefault() && (simpleName != null)))
			{
				SimpleName simpleNameAst = (simpleName as SimpleName);
				if (((simpleNameAst != null) && (simpleNameAst.Parent != null) && (simpleNameAst.Parent.Id == AstNodeID.MemberAccess)))
				{
					MemberAccess memberAccess = (simpleNameAst.Parent as MemberAccess);
					if (((memberAccess != null) && ((object)memberAccess.TargetExpression == (object)simpleName)))
					{
						return scopeItem.IsIdenticalSimpleNameAndTypeName(resolverData);
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Runs the same kind filter and name comparison as the result overload, but reads the
		/// member from BestMember and does not look at the original request.
		/// </summary>
		public static bool IsIdenticalSimpleNameAndTypeName(this ResolverScopeManager.IScopeItem scopeItem, ResolverData resolverData)
		{
			if (((scopeItem != null) && scopeItem.IsInstance.GetValueOrDefault() && (resolverData != null) && (resolverData.Resolver != null)))
			{
				switch (scopeItem.Kind)
				{
					case ResolverResultKind.TypeMember:
						// A TypeMember scope item that is not a TypeMemberScopeItem, or that has
						// no best member, returns false.
						ResolverScopeManager.TypeMemberScopeItem typeMemberScopeItem = (scopeItem as ResolverScopeManager.TypeMemberScopeItem);
						if ((typeMemberScopeItem == null))
						{
							return false;
						}
						ITypeMemberDefinition member = typeMemberScopeItem.BestMember;
						if ((member == null))
						{
							return false;
						}
						switch (member.Kind)
						{
							case TypeMemberDefinitionKind.Field:
							case TypeMemberDefinitionKind.Property:
								break;
							default:
								return false;
						}
						break;
					case ResolverResultKind.Constant:
					case ResolverResultKind.EnumerationMember:
						break;
					default:
						return false;
				}
				ITypeReference scopeItemTypeRef = scopeItem.Type;
				if (scopeItemTypeRef != null)
				{
					if (scopeItemTypeRef.IsTypeDefinition)
					{
						ITypeDefinition typeDef = (scopeItemTypeRef as ITypeDefinition);
						if ((typeDef != null))
						{
							return resolverData.Resolver.AreStringsEqual(typeDef.Name, scopeItem.Name);
						}
					}
					if (((scopeItemTypeRef.QualifiedName != null) && scopeItemTypeRef.QualifiedName.HasIdentifiers && (scopeItemTypeRef.QualifiedName.Identifiers.Count == 1)))
					{
						ISimpleName simpleName = scopeItemTypeRef.QualifiedName.Identifiers[0];
						if ((simpleName != null))
						{
							return resolverData.Resolver.AreStringsEqual(simpleName.Text, scopeItem.Name);
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Wraps the type as the single type argument of global
		/// System.Collections.Generic.IEnumerable, so int becomes IEnumerable&lt;int&gt;. Throws
		/// when typeRef is null.
		/// </summary>
		public static ITypeReference MakeEnumerable(this ITypeReference typeRef)
		{
			if ((typeRef == null))
			{
				throw new ArgumentNullException("typeRef");
			}

			return new Reflection.Implementation.QualifiedName((string)null, true, new Reflection.Implementation.SimpleName("System"), new Reflection.Implementation.SimpleName("Collections"), new Reflection.Implementation.SimpleName("Generic"), new Reflection.Implementation.SimpleName("IEnumerable", typeRef.QualifiedName)).CreateTypeReference();
		}
		/// <summary>
		/// Passes the key type first and the element type second, matching the order of
		/// IGrouping&lt;TKey, TElement&gt;.
		/// </summary>
		public static ITypeReference MakeGrouping(this ITypeReference elementTypeRef, ITypeReference keyTypeRef)
		{
			if ((elementTypeRef == null))
			{
				throw new ArgumentNullException("elementTypeRef");
			}
			if ((keyTypeRef == null))
			{
				throw new ArgumentNullException("keyTypeRef");
			}

			return new Reflection.Implementation.QualifiedName((string)null, true, new Reflection.Implementation.SimpleName("System"), new Reflection.Implementation.SimpleName("Linq"), new Reflection.Implementation.SimpleName("IGrouping", keyTypeRef.QualifiedName, elementTypeRef.QualifiedName)).CreateTypeReference();
		}
		public static ITypeDefinition ToAnonymousFunctionDefinition(this AnonymousMethodExpression expression)
		{
			if ((expression == null))
			{
				return null;
			}
			// The async flag comes from testing the Async bit in Modifiers; parameters and
			// statements pass through. A null expression yields null.
			return new Reflection.Implementation.AnonymousFunctionDefinition((expression.Modifiers & Modifiers.Async) == Modifiers.Async, expression.Parameters, expression.Statements);
		}
		/// <summary>
		/// Builds the same definition as the anonymous-method overload but returns the concrete
		/// AnonymousFunctionDefinition type.
		/// </summary>
		public static Reflection.Implementation.AnonymousFunctionDefinition ToAnonymousFunctionDefinition(this LambdaExpression expression)
		{
			if ((expression == null))
			{
				return null;
			}
			return new Reflection.Implementation.AnonymousFunctionDefinition((expression.Modifiers & Modifiers.Async) == Modifiers.Async, expression.Parameters, expression.Statements);
		}
	}
}
