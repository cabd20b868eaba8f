/*
 * Builds language type metadata (namespace types, constructors, methods, properties and their
 * parameters) and attaches summary and parameter documentation fetched from a language service by
 * composed keys. Each builder call returns the same instance, so definitions are chained, and each
 * call works on shared cursor state: the current namespace, type, method and property.
 * SetNamespace must precede CreateType or CreateBaseType, a type must be current before members
 * are added, and parameter calls attach to whichever method or property was added last. Every type
 * name goes through one per-builder cache, so a name used as a return or parameter type and later
 * created resolves to the same TypeDefinition object.
 */
using System;
using System.Collections.Generic;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation.Utils
{
    /// <summary>
    /// Not safe to share across threads, since every call mutates the cursor properties and the
    /// type cache without locking.
    /// </summary>
    internal class GplTypeBuilder
    {
        /// <summary>
        /// Keyed by the raw type name, not the friendly name; lives as long as the builder, so the
        /// cache is per builder, not global.
        /// </summary>
        private readonly IDictionary<string, TypeDefinition> knownTypes;
        private readonly ILanguageService languageService;
        private readonly IAssemblyName assemblyName;

        /// <summary>
        /// Cursor state, reassigned by the Create and Add calls and read by later chained calls;
        /// each stays null until its setter call runs.
        /// </summary>
        public INamespaceDefinition CurrentNamespace { get; private set; }
        public TypeDefinition CurrentTypeDefinition { get; private set; }
        public MethodDefinition CurrentMethod { get; private set; }
        public PropertyDefinition CurrentProperty { get; private set; }

        public GplTypeBuilder(ILanguageService languageService, IAssemblyName assemblyName)
        {
            this.languageService = languageService;
            this.assemblyName = assemblyName;

            this.knownTypes = new Dictionary<string, TypeDefinition>();
        }

        public void SetNamespace(INamespaceDefinition namespaceDefinition)
        {
            this.CurrentNamespace = namespaceDefinition;
        }

        /// <summary>
        /// Makes the new type the current type and adds it to CurrentNamespace, so SetNamespace
        /// must have been called first.
        /// </summary>
        public GplTypeBuilder CreateType(string typeName)
        {
            this.CurrentTypeDefinition = CreateTypeReference(typeName);
            // The help key is built from the type name, for example "Robot" gives
            // "CALVOBEX_Robot_ClassComment".
            string key = "CALVOBEX_" + typeName + "_ClassComment";
            this.CurrentTypeDefinition.documentationComment = "<summary>" + Translate(key) + "</summary>";
            this.CurrentNamespace.Types.Add(this.CurrentTypeDefinition);
            return this;
        }

        /// <summary>
        /// Uses the type name as its own friendly name, so "Robot" looks up
        /// "CALVOBEX_Robot_BaseTypeComment".
        /// </summary>
        public GplTypeBuilder CreateBaseType(string typeName)
        {
            return this.CreateBaseType(typeName, typeName);
        }

        /// <summary>
        /// The documentation key uses friendlyName while the cache and the type's name use
        /// typeName.
        /// </summary>
        public GplTypeBuilder CreateBaseType(string typeName, string friendlyName)
        {
            this.CurrentTypeDefinition = CreateTypeReference(typeName, friendlyName);
            string key = "CALVOBEX_" + friendlyName + "_BaseTypeComment";
            this.CurrentTypeDefinition.documentationComment = "<summary>" + Translate(key) + "</summary>";
            this.CurrentNamespace.Types.Add(this.CurrentTypeDefinition);
            return this;
        }

        /// <summary>
        /// Visual Basic style constructor: named "New" and returning the declaring type itself.
        /// </summary>
        public GplTypeBuilder AddConstructor(bool addDocumentationLink = false)
        {
            this.CurrentMethod = new MethodDefinition();
            this.CurrentMethod.name = "New";
            this.CurrentMethod.flags = TypeMemberDefinitionBase.Flags.IsConstructor | TypeMemberDefinitionBase.Flags.IsPublic;
            this.CurrentMethod.declaringType = this.CurrentTypeDefinition;
            this.CurrentMethod.parameters = new ParameterDefinitionCollection();
            this.CurrentMethod.returnType = this.CurrentTypeDefinition;
            // Without the link no summary is set, and a later AddMethodParameter appends its param
            // text onto the null comment, which in C# concatenation yields just the param element.
            if (addDocumentationLink)
            {
                string documentationKey = "CALVOBEX_" + this.CurrentTypeDefinition.name + "_New_MethodComment";
                this.CurrentMethod.documentationComment = "<summary>" + Translate(documentationKey) + "</summary>";
            }
            this.CurrentTypeDefinition.members.AddInternal(this.CurrentMethod);
            return this;
        }

        /// <summary>
        /// This overload leaves returnType unset; use the generic or string overload to give a
        /// return type.
        /// </summary>
        public GplTypeBuilder AddMethod(string methodName, bool isStatic)
        {
            this.CurrentMethod = new MethodDefinition();
            this.CurrentMethod.name = methodName;
            this.CurrentMethod.flags = TypeMemberDefinitionBase.Flags.IsMethod | TypeMemberDefinitionBase.Flags.IsPublic;
            if (isStatic)
            {
                this.CurrentMethod.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
            }
            this.CurrentMethod.declaringType = this.CurrentTypeDefinition;
            // For type "Robot" and method "Move" the key is "CALVOBEX_Robot_Move_MethodComment".
            string documentationKey = "CALVOBEX_" + this.CurrentTypeDefinition.name + "_" + methodName + "_MethodComment";
            this.CurrentMethod.documentationComment = "<summary>" + Translate(documentationKey) + "</summary>";
            this.CurrentMethod.parameters = new ParameterDefinitionCollection();
            this.CurrentTypeDefinition.members.AddInternal(this.CurrentMethod);
            return this;
        }

        /// <summary>
        /// The return type name comes from GetTypeName, so AddMethod&lt;int&gt; gives a return type
        /// named "Integer".
        /// </summary>
        public GplTypeBuilder AddMethod<T>(string methodName, bool isStatic)
        {
            string returnTypeName = GetTypeName<T>();
            return this.AddMethod(methodName, isStatic, returnTypeName);
        }

        public GplTypeBuilder AddMethod(string methodName, bool isStatic, string returnType)
        {
            this.CurrentMethod = new MethodDefinition();
            this.CurrentMethod.name = methodName;
            this.CurrentMethod.flags = TypeMemberDefinitionBase.Flags.IsMethod | TypeMemberDefinitionBase.Flags.IsPublic;
            if (isStatic)
            {
                this.CurrentMethod.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
            }
            this.CurrentMethod.declaringType = this.CurrentTypeDefinition;
            string documentationKey = "CALVOBEX_" + this.CurrentTypeDefinition.name + "_" + methodName + "_MethodComment";
            this.CurrentMethod.documentationComment = "<summary>" + Translate(documentationKey) + "</summary>";
            this.CurrentMethod.parameters = new ParameterDefinitionCollection();

            // Return types go through the shared cache, so a type named here and created later by
            // CreateType is the same definition.
            TypeDefinition typeDefinition = CreateTypeReference(returnType);
            this.CurrentMethod.returnType = typeDefinition;
            this.CurrentTypeDefinition.members.AddInternal(this.CurrentMethod);
            return this;
        }

        /// <summary>
        /// Maps T to a type name the same way as AddMethod&lt;T&gt;, then defers to the string
        /// overload.
        /// </summary>
        public GplTypeBuilder AddMethodParameter<T>(string parameterName, bool optional, bool byRef)
        {
            string typeName = GetTypeName<T>();
            return this.AddMethodParameter(parameterName, optional, byRef, typeName);
        }

        /// <summary>
        /// Applies to CurrentMethod, so it must follow AddMethod or AddConstructor; the parameter's
        /// help is appended after the method summary, for example
        /// "CALVOBEX_Robot_Move_Parameter_speed_Comment".
        /// </summary>
        public GplTypeBuilder AddMethodParameter(string parameterName, bool optional, bool byRef, string typeName)
        {
            string parameterCommentKey = "CALVOBEX_" + this.CurrentTypeDefinition.Name + "_" + this.CurrentMethod.Name + "_Parameter_" + parameterName + "_Comment";
            string parameterDocumentationComment = "<param name=\"" + parameterName + "\">" + Translate(parameterCommentKey) + "</param>";
            // Appended, so the param elements follow the summary in the order the parameters are
            // added.
            this.CurrentMethod.documentationComment += parameterDocumentationComment;

            ParameterDefinition parameterDefinition = new ParameterDefinition();
            // Plain assignment is safe here because flags start unset; byRef then ORs in, so an
            // optional ByRef parameter carries both flags.
            if (optional)
            {
                parameterDefinition.flags = ParameterDefinition.Flags.IsOptional;
            }
            if (byRef)
            {
                parameterDefinition.flags |= ParameterDefinition.Flags.IsByReference;
            }
            parameterDefinition.name = parameterName;
            parameterDefinition.type = CreateTypeReference(typeName);

            this.CurrentMethod.Parameters.Add(parameterDefinition);
            return this;
        }

        /// <summary>
        /// Any extra flags passed are merged with the public and property flags by the string
        /// overload.
        /// </summary>
        public GplTypeBuilder AddProperty<T>(string propertyName, bool isStatic, TypeMemberDefinitionBase.Flags additionalFlags = TypeMemberDefinitionBase.Flags.None)
        {
            string typeName = GetTypeName<T>();
            return this.AddProperty(propertyName, isStatic, typeName, additionalFlags);
        }

        public GplTypeBuilder AddProperty(string propertyName, bool isStatic, string typeName, TypeMemberDefinitionBase.Flags additionalFlags = TypeMemberDefinitionBase.Flags.None)
        {
            this.CurrentProperty = new PropertyDefinition();
            this.CurrentProperty.name = propertyName;
            // Caller flags are combined, never replaced, so IsPublic and IsProperty are always
            // present.
            this.CurrentProperty.flags = additionalFlags | TypeMemberDefinitionBase.Flags.IsPublic | TypeMemberDefinitionBase.Flags.IsProperty;
            if (isStatic)
            {
                this.CurrentProperty.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
            }
            this.CurrentProperty.declaringType = this.CurrentTypeDefinition;
            string documentationKey = "CALVOBEX_" + this.CurrentTypeDefinition.name + "_" + propertyName + "_PropertyComment";
            this.CurrentProperty.documentationComment = "<summary>" + Translate(documentationKey) + "</summary>";
            // An empty collection is created so AddPropertyParameter can add index parameters
            // without a null check.
            this.CurrentProperty.parameters = new ParameterDefinitionCollection();
            this.CurrentProperty.returnType = CreateTypeReference(typeName);
            this.CurrentTypeDefinition.members.AddInternal(this.CurrentProperty);
            return this;
        }

        /// <summary>
        /// Adds an index parameter to CurrentProperty, so it must follow AddProperty; the argument
        /// names the parameter, not the property.
        /// </summary>
        public GplTypeBuilder AddPropertyParameter<T>(string propertyName, bool optional, bool byRef)
        {
            ParameterDefinition parameterDefinition = new ParameterDefinition();
            if (optional)
            {
                parameterDefinition.flags = ParameterDefinition.Flags.IsOptional;
            }
            if (byRef)
            {
                parameterDefinition.flags |= ParameterDefinition.Flags.IsByReference;
            }
            parameterDefinition.name = propertyName;
            string typeName = GetTypeName<T>();
            parameterDefinition.type = CreateTypeReference(typeName);

            // With property "Item" on "Robot" and parameter "index" the key is
            // "CALVOBEX_Robot_Item_Parameter_index_Comment".
            string parameterCommentKey = "CALVOBEX_" + this.CurrentTypeDefinition.Name + "_" + this.CurrentProperty.Name + "_Parameter_" + propertyName + "_Comment";
            string parameterDocumentationComment = "<param name=\"" + propertyName + "\">" + Translate(parameterCommentKey) + "</param>";
            this.CurrentProperty.documentationComment += parameterDocumentationComment;

            this.CurrentProperty.Parameters.Add(parameterDefinition);
            return this;
        }

        /// <summary>
        /// Returns the cached definition when the name is known; friendlyName only matters on first
        /// creation and is ignored afterwards.
        /// </summary>
        private TypeDefinition CreateTypeReference(string name, string friendlyName = null)
        {
            if (!this.knownTypes.ContainsKey(name))
            {
                if (string.IsNullOrEmpty(friendlyName))
                {
                    friendlyName = name;
                }
                TypeDefinition typeDefinition = new TypeDefinition();
                // A null or empty friendly name has already fallen back to the type name above.
                SimpleName friendlyNameSimpleName = new SimpleName(friendlyName, Array.Empty<IQualifiedName>());
                typeDefinition.name = name;
                typeDefinition.qualifiedName = new QualifiedName(name, true, friendlyNameSimpleName);
                typeDefinition.assemblyName = this.assemblyName;
                typeDefinition.members = new TypeMemberDefinitionCollection();
                // Every definition made here is marked as a public class, including ones for value
                // types such as Integer.
                typeDefinition.flags = TypeBase.Flags.IsClass | TypeBase.Flags.IsPublic;

                this.knownTypes.Add(name, typeDefinition);
            }
            // Reading back from the cache means both the new and existing cases return the single
            // shared instance.
            return this.knownTypes[name];
        }

        /// <summary>
        /// Every documentation key in the builder goes through this single lookup against the
        /// injected language service.
        /// </summary>
        private string Translate(string key)
        {
            return this.languageService.GetLanguageText(key);
        }

        // NET Type GetType conversion
        private string GetTypeName<T>()
        {
            // The CLR short name is used as is, so string gives "String" and bool gives "Boolean".
            string typeName = typeof(T).Name;

            // Only int is renamed, to the Visual Basic keyword "Integer"; every other type keeps
            // its CLR name.
            if (typeof(T) == typeof(int))
            {
                typeName = "Integer";
            }

            return typeName;
        }
    }
}
