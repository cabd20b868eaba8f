namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>
	/// Type that represents the documentation
	/// comments for a specific .NET type definition.
	/// </summary>
	public class DocumentationProvider : IDocumentationProvider
	{	
		private string documentation;
		private const string WrapperStartTag = "<doc>";
		private const string WrapperEndTag = "</doc>";
		
		/// <summary>
		/// Initializes a new <see cref="DocumentationProvider"/> instance.
		/// </summary>
		/// <param name="documentation">
		/// A string containing the XML documentation to wrap.  This should be
		/// a single top-level element such as &lt;summary&gt; or &lt;param&gt;.
		/// It will be wrapped in a common, single root element internally so that
		/// data can be parsed.
		/// </param>
		public DocumentationProvider(string documentation)
		{
			// The trimmed text is wrapped in one root element so several sibling elements parse as
			// a single document; null becomes an empty root.
			this.documentation	= WrapperStartTag + (documentation ?? String.Empty).Trim() + WrapperEndTag;
		}
		
		/// <summary>
		/// Writes a type name in key form: "{a,b}" for type arguments and "[,]" for array ranks,
		/// with type parameters replaced by their "`n" or "``n" position.
		/// </summary>
		private static void AppendQualifiedName(StringBuilder key, Dictionary<string, string> genericTypeParameters, IQualifiedName qualifiedName)
		{
			if (qualifiedName.Identifiers != null)
			{
				// Only a lone identifier with no type arguments can be a type parameter, so "T"
				// maps to "`0" while "N.T" is written as is.
				if (genericTypeParameters != null && qualifiedName.Identifiers.Count == 1)
				{
					// Check if this is a generic type parameter:
					ISimpleName identifier = qualifiedName.Identifiers[0];
					if (identifier != null && identifier.TypeArguments != null && identifier.TypeArguments.Count == 0 && genericTypeParameters.ContainsKey(identifier.Text))
					{
						key.Append(genericTypeParameters[identifier.Text]);
						return;
					}
				}
			
				int numIdentifiersAppended = 0;
				
				foreach (ISimpleName identifier in qualifiedName.Identifiers)
				{
					if (identifier != null)
					{
						if (numIdentifiersAppended++ > 0)
						{
							key.Append(".");
						}
						
						key.Append(identifier.Text);
						
						if (identifier.TypeArguments != null && identifier.TypeArguments.Count > 0)
						{
							key.Append("{");
							
							for (int i = 0; i < identifier.TypeArguments.Count; i++)
							{
								if (i > 0)
								{
									key.Append(",");
								}
							
								// A null argument leaves an empty slot between commas, so
								// positions are preserved.
								if (identifier.TypeArguments[i] != null)
								{
									AppendQualifiedName(key, genericTypeParameters, identifier.TypeArguments[i]);
								}
							}
							
							key.Append("}");
						}
					}
				}
			}
			
			if (qualifiedName.HasArrayRankSpecifiers && qualifiedName.ArrayRankSpecifiers != null)
			{
				foreach (int numDims in qualifiedName.ArrayRankSpecifiers)
				{
					key.Append("[");
					
					// A rank of 1 gives "[]" and a rank of 3 gives "[,,]".
					if (numDims > 1)
					{
						key.Append(new string(',', numDims - 1));
					}

					key.Append("]");
				}
			}
		}
		
		/// <summary>
		/// Gets the documentation key for a type definition.
		/// </summary>
		/// <param name="typeDef">
		/// The type definition for which to generate the key.
		/// </param>
		/// <returns>
		/// The key.
		/// </returns>
		public static string GetDocumentationKey(ITypeDefinition typeDef)
		{
			if (typeDef == null)
				throw new ArgumentNullException("typeDef");
			
			string value = typeDef.FullName ?? String.Empty;
			
			// Nested types are joined with "." instead of "+", e.g. "T:N.Outer.Inner".
			return "T:" + value.Replace('+', '.');
		}
		
		/// <summary>
		/// Gets the documentation key for the type member definition.
		/// </summary>
		/// <param name="typeMemberDef">
		/// The type member definition for which to generate the key.
		/// </param>
		/// <param name="includeDeclaringType">
		/// Indicates whether the declaring type portion of the key should be included (dot-qualified)
		/// or not.
		/// </param>
		/// <returns>
		/// The key.
		/// </returns>
		public static string GetDocumentationKey(ITypeMemberDefinition typeMemberDef, bool includeDeclaringType)
		{
			if (typeMemberDef == null)
				throw new ArgumentNullException("typeMemberDef");
			
			StringBuilder key = new StringBuilder();
			
			switch (typeMemberDef.Kind)
			{
				case TypeMemberDefinitionKind.Event:
					key.Append("E:");
					break;
					
				case TypeMemberDefinitionKind.Field:
					key.Append("F:");
					break;
				
				case TypeMemberDefinitionKind.Property:
					key.Append("P:");
					break;
				
				default:
					key.Append("M:");
					break;
			}

			List<string> typeParameterNames = null;
			
			ITypeDefinition declaringType = typeMemberDef.DeclaringType;
			
			if (declaringType != null)
			{
				string declaringTypeFullName = typeMemberDef.DeclaringType.FullName ?? String.Empty;
				if (includeDeclaringType)
				{
					key.Append(declaringTypeFullName.Replace('+', '.'));
					key.Append(".");
				}
				
				while (declaringType != null)
				{
					// Each outer type's parameters are inserted at the front, so the outermost
					// type's parameters come first and take the lowest numbers: for
					// Outer<A>.Inner<B>, A is "`0" and B is "`1".
					if (declaringType.IsGenericType && declaringType.TypeParameters != null && declaringType.TypeParameters.Count > 0)
					{
						// Add any type parameters of the declaring type (in reverse order as it's "`0[`1[`2[" - nested in reverse order:
						if (typeParameterNames == null)
						{
							typeParameterNames = new List<string>();
						}
						for (int i = 0; i < declaringType.TypeParameters.Count; i++)
						{
							ITypeParameter typeParam = declaringType.TypeParameters[i];
							typeParameterNames.Insert(i, typeParam != null ? typeParam.Name : null);
						}
					}
					
					declaringType = declaringType.DeclaringType;
				}
			}
			
			if (typeMemberDef.Kind == TypeMemberDefinitionKind.Constructor)
			{
				if (typeMemberDef.IsStatic)
				{
					key.Append("#cctor");
				}
				else
				{
					key.Append("#ctor");
				}
			}
			else
			{
				key.Append(typeMemberDef.Name);
			}
			
			Dictionary<string, string> genericTypeParameterNames = null;
			
			if (typeParameterNames != null && typeParameterNames.Count > 0)
			{
				genericTypeParameterNames = new Dictionary<string, string>();
				
				int numTypeParameterNames = 0;
				foreach (string typeParameterName in typeParameterNames)
				{
					// Null names are skipped without taking a number; empty names still take one,
					// so later names keep their positions.
					if (typeParameterName != null)
					{
					 	if (!String.IsNullOrEmpty(typeParameterName))
						{
							genericTypeParameterNames[typeParameterName] = "`" + numTypeParameterNames;
						}
						
						numTypeParameterNames++;
					}
				}
			}

			if (typeMemberDef.IsGenericMethod && typeMemberDef.TypeParameters != null && typeMemberDef.TypeParameters.Count > 0)
			{
				// Method type parameters are numbered from zero with a double backtick, e.g. "``2"
				// for a method with two of them; a method name that matches a type parameter name
				// overrides it.
				key.Append("``");
				key.Append(typeMemberDef.TypeParameters.Count);
				
				if (genericTypeParameterNames == null)
				{
					genericTypeParameterNames = new Dictionary<string, string>();
				}
				
				for (int i = 0; i < typeMemberDef.TypeParameters.Count; i++)
				{
					ITypeParameter typeParam = typeMemberDef.TypeParameters[i];
					if (typeParam != null && !String.IsNullOrEmpty(typeParam.Name))
					{
						genericTypeParameterNames[typeParam.Name] = "``" + i;
					}
				}
			}

			// Append the parameters (if applicable):
			if (typeMemberDef.Parameters != null && typeMemberDef.Parameters.Count > 0)
			{
				key.Append("(");
				
				for (int i = 0; i < typeMemberDef.Parameters.Count; i++)
				{
					IParameterDefinition param = typeMemberDef.Parameters[i];
					if (param != null && param.Type != null && param.Type.QualifiedName != null)
					{
						// A parameter is skipped when i is 0 or when it has no resolvable type; a
						// skipped first parameter means the next one starts with a comma.
						if (i > 0)
						{
							key.Append(",");
						}
						
						// Get the param's type name - but use generic parameter references, i.e. "`0", "``0":
						AppendQualifiedName(key, genericTypeParameterNames, param.Type.QualifiedName);
						
						if (param.IsByReference || param.IsOutput)
						{
							// Both ref and out parameters get "@", since the key form does not
							// tell them apart.
							key.Append("@"); // @ == "out parameter"
						}
					}
				}
				
				key.Append(")");
			}

			return key.ToString();
		}
		
		/// <summary>
		/// Gets the <c>param></c> with the specified name.
		/// </summary>
		/// <param name="name">
		/// The name of the parameter whose documentation to retrieve.
		/// </param>
		/// <returns>
		/// The contents of the first <c>param</c> element in the
		/// documentation that has an attribute with the given name,
		/// or <see cref="String.Empty"/> if such an element cannot
		/// be found.
		/// </returns>
		public string GetParameter(string name)
		{
			// Try to retrieve the element:
			if (!String.IsNullOrEmpty(name))
			{
				try
				{
					// The document is parsed on every call; nothing is cached.
					XDocument document = XDocument.Parse(this.documentation);
					if (document != null)
					{
						XElement element = document.Root.Elements("param").Where(e => e.Attribute("name") != null && e.Attribute("name").Value == name).FirstOrDefault();
						if (element != null)
						{
							// It's been found.  Get the XML as a string:
							return element.Nodes().Aggregate(String.Empty, (xml, node) => xml += node.ToString()).Trim();
						}
					}
				}
				catch (XmlException)
				{
					// Do nothing because we just want to quietly discard the error
				}
			}
						
			return String.Empty;
		}
		
		/// <summary>
		/// Gets the &lt;summary&gt; element as a string.
		/// </summary>
		/// <returns>
		/// The XML content of the &lt;summary&gt; element,
		/// or string.Empty if one could not be retrieved.
		/// </returns>
		public string GetSummary()
		{
			// Try to retrieve the element:
			try
			{
				XDocument document = XDocument.Parse(this.documentation);
				if (document != null)
				{
					// Only the first summary element is read.
					XElement element = document.Root.Element("summary");
					if (element != null)
					{
						// It's been found.  Get the XML as a string:
						return element.Nodes().Aggregate(String.Empty, (xml, node) => xml += node.ToString()).Trim();
					}
				}
			}
			catch (XmlException)
			{
				// Do nothing because we just want to quietly discard the error
			}
			
			return String.Empty;
		}
		
		/// <summary>
		/// Gets the &lt;typeparam&gt; with the specified name.
		/// </summary>
		/// <param name="name">
		/// The name of the type parameter whose documentation to retrieve.
		/// </param>
		/// <returns>
		/// The contents of the &lt;typeparam&gt; element that has a name attribute
		/// specifying the given name, or <see cref="String.Empty"/> if a matching
		/// element cannot be found in the documentation.
		/// </returns>
		public string GetTypeParameter(string name)
		{
			// Try to retrieve the element:
			if (!String.IsNullOrEmpty(name))
			{
				try
				{
					XDocument document = XDocument.Parse(this.documentation);
					if (document != null)
					{
						XElement element = document.Root.Elements("typeparam").Where(e => e.Attribute("name") != null && e.Attribute("name").Value == name).FirstOrDefault();
						if (element != null)
						{
							// It's been found.  Get the XML as a string:
							return element.Nodes().Aggregate(String.Empty, (xml, node) => xml += node.ToString()).Trim();
						}
					}
				}
				catch (XmlException)
				{
					// Do nothing because we just want to quietly discard the error
				}
			}
						
			return String.Empty;
		}
		
		/// <summary>
		/// Gets the documentation as a string.  This excludes any XML wrapper tags
		/// that were added to the original documentation by the type.
		/// </summary>
		/// <returns>
		/// The documentation as a string.
		/// </returns>
		public override string ToString()
		{
			// Removes the wrapper tags added in the constructor, giving back the trimmed input.
			return this.documentation.Substring(WrapperStartTag.Length, this.documentation.Length - WrapperStartTag.Length - WrapperEndTag.Length);
		}
	}
}
