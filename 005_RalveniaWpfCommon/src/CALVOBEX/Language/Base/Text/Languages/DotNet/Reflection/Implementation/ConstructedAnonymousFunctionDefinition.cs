/*
 * Builds the constructed form of an anonymous function in three steps. It substitutes mapped types
 * into the type arguments of the target delegate type, builds a fresh target definition from them,
 * and copies that target's Invoke member into a standalone method owned by this object. The
 * members collection holds at most that one Invoke method and is locked read-only.
 * ReturnExpression reads through to the wrapped anonymous function.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AST   = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

using Reflection    = System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructedAnonymousFunctionDefinition : WrappedTypeDefinitionBase
	{
		private TypeMemberDefinitionCollection members;
		
		public ConstructedAnonymousFunctionDefinition(AnonymousFunctionDefinition wrappedTypeDef, ConstructedTypeDefinition targetTypeDef, IDictionary<string, ITypeReference> mappings, bool isCaseSensitive) : base(wrappedTypeDef)
		{
			if (wrappedTypeDef == null)
				throw new ArgumentNullException("wrappedTypeDef");
			
			if (targetTypeDef == null)
				throw new ArgumentNullException("targetTypeDef");
			
			if (mappings == null)
				throw new ArgumentNullException("mappings");
			
			// Each argument that is a type parameter with a mapping is replaced. Everything else,
			// including null entries, is kept in place, so positions still line up with the
			// target's type parameters.
			TypeReferenceCollection typeArguments = new TypeReferenceCollection();
			
			foreach (ITypeReference typeRef in targetTypeDef.TypeArguments)
			{
				if (typeRef != null && typeRef.IsTypeParameter)
				{
					ITypeParameter typeParam = typeRef as ITypeParameter;
						
					ITypeReference mappedTypeRef;
					// When matching is case-insensitive the lookup key is upper-cased, so the
					// mappings dictionary must be keyed the same way. For example, T with mappings
					// {T: Int32} adds Int32, while a missing or null mapping falls through and T
					// itself is added.
					if (typeParam != null && !String.IsNullOrEmpty(typeParam.Name) && mappings.TryGetValue(isCaseSensitive ? typeParam.Name : typeParam.Name.ToUpperInvariant(), out mappedTypeRef) && mappedTypeRef != null)
					{
						typeArguments.Add(mappedTypeRef);
						continue;
					}
				}
	
				typeArguments.Add(typeRef);
			}

			MethodDefinition invokeDef = null;

			// The target is rebuilt with the substituted arguments. Its Members then wraps each
			// member as a constructed member, so the Invoke parameter types read below already
			// have their type parameters resolved.
			targetTypeDef = new ConstructedTypeDefinition(targetTypeDef.WrappedTypeDefinition, typeArguments, targetTypeDef.DeclaringType, isCaseSensitive);
			
			if (targetTypeDef.Members != null)
			{
				// Only the first member named exactly Invoke is used; if there is none, this
				// function ends up with no members.
				ITypeMemberDefinition invoke = targetTypeDef.Members.FirstOrDefault(m => m.Name == "Invoke");
				
				if (invoke != null)
				{
					// We'll wrap the Invoke() so that we can optionally break the association with the source document.
					invokeDef = new MethodDefinition()
					{
						declaringType = this,
						flags = TypeMemberDefinitionBase.Flags.IsPublic | TypeMemberDefinitionBase.Flags.IsVirtual,
						name = "Invoke"
					};
					
					if (invoke.Parameters != null)
					{
						invokeDef.parameters = new ParameterDefinitionCollection();
						
						foreach (IParameterDefinition parameterDef in invoke.Parameters)
						{
							if (parameterDef != null)
							{
								// Each copy names the new method as its declaring member and keeps
								// the resolved name and type; null parameter entries are dropped.
								ParameterDefinition parameter = new ParameterDefinition()
								{
									declaringMember = invokeDef,
									name = (parameterDef.Name != null ? parameterDef.Name : null),
									type = parameterDef.Type,
								};
								
								invokeDef.parameters.Add(parameter);
							}
						}
						
						invokeDef.parameters.IsReadOnlyCore = true;
					}
				}
			}

			this.members = new TypeMemberDefinitionCollection();
			
			if (invokeDef != null)
			{
				this.members.Add(invokeDef);
			}
			// Set after to avoid Add() exceptions
			this.members.IsReadOnlyCore = true;
		}
		
		public override ITypeMemberDefinitionCollection Members
		{
			get
			{
				// The constructor always assigns members, so the Empty fallback only guards
				// against a null field.
				if (this.members == null)
				{
					return TypeMemberDefinitionCollection.Empty;
				}
				return this.members;
			}
		}
		
		public AST.Expression ReturnExpression
		{
			get
			{
				// The constructor only accepts an AnonymousFunctionDefinition as the wrapped type,
				// so this cast matches it.
				return (this.WrappedTypeDefinition as AnonymousFunctionDefinition).ReturnExpression;
			}
		}
	}
}
