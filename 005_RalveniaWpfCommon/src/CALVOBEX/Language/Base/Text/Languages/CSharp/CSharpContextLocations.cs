/*
 * Maps each C# context location (an attribute, a comment, a type position, a using directive and
 * so on) to a filter that accepts or rejects a resolver result at that position. Each public
 * property creates its filter the first time it is read, keeps it in its own static field and
 * returns that same object on later reads. The filters are six nested classes, each implementing
 * IsAllowed. Their rules range from accepting everything, through checks on the kind of the result
 * and on the type it resolved to, to rejecting everything. Several properties share a filter
 * class, but each property owns a separate instance.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.CSharp {
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;
    
    /// <summary>
    /// Provides pre-constructed singleton instances of contextual locations for use with this language.
    /// </summary>
    public static class CSharpContextLocations {
        
        /// <summary>
        /// Backing fields, one per property below; each stays null until its property is first read
        /// and then holds that property's filter for the life of the process.
        /// </summary>
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation attributeContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation commentContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation documentationCommentContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation expressionStartContextLocation;
        
        /// <summary>
        /// Holds an AllowNone filter, so the implicit local variable type position accepts no
        /// result at all, while the explicit local variable type position accepts namespaces and
        /// types.
        /// </summary>
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation implicitLocalVariableTypeContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation literalCharacterContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation literalStringContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation localVariableTypeContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation objectCreationExpressionMemberNameContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation objectCreationExpressionTypeNameContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation preprocessorDirectiveContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation returnTypeContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation typeContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation usingDirectiveNamespaceContextLocation;
        
        private static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation usingDirectiveAliasedNamespaceOrTypeContextLocation;
        
        /// <summary>
        /// Gets the context location for Attribute.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation Attribute {
            // Lazy creation: the first read finds null and builds the filter, and every later read
            // returns the same object, so callers may compare the returned filters by reference.
            get {
                if ((attributeContextLocation == null)) {
                    // Attribute positions get the stricter attribute filter rather than the
                    // general namespace-or-type one, so only non-null type results whose name ends
                    // in "Attribute" and whose definition is a class pass.
                    attributeContextLocation = new AllowAttributeContextLocation();
                }
                return attributeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for Comment.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation Comment {
            get {
                if ((commentContextLocation == null)) {
                    // AllowNone means nothing resolved inside a comment is offered or accepted.
                    commentContextLocation = new AllowNoneContextLocation();
                }
                return commentContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for DocumentationComment.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation DocumentationComment {
            get {
                if ((documentationCommentContextLocation == null)) {
                    // The filter class is the same as for Comment, but this is a separate field
                    // and a separate instance, so Comment and DocumentationComment return
                    // different objects.
                    documentationCommentContextLocation = new AllowNoneContextLocation();
                }
                return documentationCommentContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for ExpressionStart.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation ExpressionStart {
            get {
                if ((expressionStartContextLocation == null)) {
                    // At the start of an expression any result kind fits, so the accept-everything
                    // filter is used.
                    expressionStartContextLocation = new AllowAllContextLocation();
                }
                return expressionStartContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for ImplicitLocalVariableType.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation ImplicitLocalVariableType {
            get {
                if ((implicitLocalVariableTypeContextLocation == null)) {
                    implicitLocalVariableTypeContextLocation = new AllowNoneContextLocation();
                }
                return implicitLocalVariableTypeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for LiteralCharacter.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation LiteralCharacter {
            get {
                if ((literalCharacterContextLocation == null)) {
                    // Character literals, like string literals, comments and preprocessor
                    // directives, use the reject-everything filter.
                    literalCharacterContextLocation = new AllowNoneContextLocation();
                }
                return literalCharacterContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for LiteralString.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation LiteralString {
            get {
                if ((literalStringContextLocation == null)) {
                    literalStringContextLocation = new AllowNoneContextLocation();
                }
                return literalStringContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for LocalVariableType.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation LocalVariableType {
            get {
                if ((localVariableTypeContextLocation == null)) {
                    // Local variable type, return type, type and aliased using target all share
                    // this rule: a namespace is allowed so that a qualified name can be typed
                    // through it, and any type is allowed.
                    localVariableTypeContextLocation = new AllowNamespaceOrTypeContextLocation();
                }
                return localVariableTypeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for ObjectCreationExpressionMemberName.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation ObjectCreationExpressionMemberName {
            get {
                if ((objectCreationExpressionMemberNameContextLocation == null)) {
                    // Member names in an object creation expression accept every result; the type
                    // name position before them uses the narrower filter below.
                    objectCreationExpressionMemberNameContextLocation = new AllowAllContextLocation();
                }
                return objectCreationExpressionMemberNameContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for ObjectCreationExpressionType.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation ObjectCreationExpressionType {
            get {
                if ((objectCreationExpressionTypeNameContextLocation == null)) {
                    // The field name carries "TypeName" while the property is named
                    // ObjectCreationExpressionType; both refer to the type position after the
                    // object creation keyword.
                    objectCreationExpressionTypeNameContextLocation = new ObjectCreationExpressionTypeNameContextLocation();
                }
                return objectCreationExpressionTypeNameContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for PreprocessorDirective.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation PreprocessorDirective {
            get {
                if ((preprocessorDirectiveContextLocation == null)) {
                    preprocessorDirectiveContextLocation = new AllowNoneContextLocation();
                }
                return preprocessorDirectiveContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for ReturnType.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation ReturnType {
            get {
                if ((returnTypeContextLocation == null)) {
                    returnTypeContextLocation = new AllowNamespaceOrTypeContextLocation();
                }
                return returnTypeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for Type.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation Type {
            get {
                if ((typeContextLocation == null)) {
                    typeContextLocation = new AllowNamespaceOrTypeContextLocation();
                }
                return typeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for UsingDirectiveAliasedNamespaceOrType.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation UsingDirectiveAliasedNamespaceOrType {
            get {
                if ((usingDirectiveAliasedNamespaceOrTypeContextLocation == null)) {
                    usingDirectiveAliasedNamespaceOrTypeContextLocation = new AllowNamespaceOrTypeContextLocation();
                }
                return usingDirectiveAliasedNamespaceOrTypeContextLocation;
            }
        }
        
        /// <summary>
        /// Gets the context location for UsingDirectiveNamespace.
        /// </summary>
        public static Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation UsingDirectiveNamespace {
            get {
                if ((usingDirectiveNamespaceContextLocation == null)) {
                    // A plain using directive accepts only namespaces; the aliased form at
                    // UsingDirectiveAliasedNamespaceOrType also accepts types.
                    usingDirectiveNamespaceContextLocation = new AllowNamespaceContextLocation();
                }
                return usingDirectiveNamespaceContextLocation;
            }
        }
        
        /// <summary>
        /// Returns true for every argument, including null, because it never inspects the result.
        /// </summary>
        internal class AllowAllContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                return true;
            }
        }
        
        /// <summary>
        /// Accepts a type result only when all of these hold: the type is non-null and reports
        /// IsTypeDefinition, the result name ends in "Attribute", and the definition is a class.
        /// </summary>
        internal class AllowAttributeContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                // A non-type result, or null, makes typeResult null, and the first test below then
                // sends it to the final false.
                Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.ITypeResolverResult typeResult = (result as Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.ITypeResolverResult);
                // The suffix test is ordinal, so it is case-sensitive and uses the name as stored.
                // For example "ObsoleteAttribute" passes, while "Obsolete" and "Obsoleteattribute"
                // fail here.
                if (((((typeResult != null) 
                            && (typeResult.Type != null)) 
                            && typeResult.Type.IsTypeDefinition) 
                            && ((typeResult.Name != null) 
                            && typeResult.Name.EndsWith("Attribute", System.StringComparison.Ordinal)))) {
                    // The IsTypeDefinition flag alone does not end the check; the cast must also
                    // succeed so that Kind can be read, and a failed cast falls through to false.
                    Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ITypeDefinition typeDefinition = (typeResult.Type as Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ITypeDefinition);
                    // Only the Class kind passes. A struct or interface whose name ends in
                    // "Attribute" is rejected.
                    if (((typeDefinition != null) 
                                && (typeDefinition.Kind == Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.TypeDefinitionKind.Class))) {
                        return true;
                    }
                }
                return false;
            }
        }
        
        internal class AllowNamespaceContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                // A pattern test of this kind is false for null, so a null result is rejected.
                return (result is Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.INamespaceResolverResult);
            }
        }
        
        internal class AllowNamespaceOrTypeContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                // Either interface match is enough. A result implementing both still passes once,
                // and null fails both tests.
                return ((result is Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.INamespaceResolverResult) 
                            || (result is Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.ITypeResolverResult));
            }
        }
        
        /// <summary>
        /// Returns false for every argument, which turns off every kind of result at the positions
        /// that use it.
        /// </summary>
        internal class AllowNoneContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                return false;
            }
        }
        
        /// <summary>
        /// Filters the type name after the object creation keyword: namespaces pass so a qualified
        /// type name can be completed, and types pass only when their definition is a non-abstract
        /// class, interface or structure.
        /// </summary>
        internal class ObjectCreationExpressionTypeNameContextLocation : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.IDotNetContextLocation {
            
            public bool IsAllowed(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.IResolverResult result) {
                // Namespace results are accepted before any type checks run.
                if ((result is Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.INamespaceResolverResult)) {
                    return true;
                }
                // Results that are neither namespaces nor types, and null, leave typeResult null
                // and reach the final false.
                Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.ITypeResolverResult typeResult = (result as Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.ITypeResolverResult);
                if ((typeResult != null)) {
                    // A type that does not cast to ITypeDefinition is rejected, because its kind
                    // and abstract flag cannot be read.
                    Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ITypeDefinition typeDefinition = (typeResult.Type as Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ITypeDefinition);
                    if ((typeDefinition != null)) {
                        Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.TypeDefinitionKind typeKind = typeDefinition.Kind;
                        // Any kind other than these three, such as an enumeration or a delegate,
                        // falls through to false.
                        if ((((typeKind == Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.TypeDefinitionKind.Class) 
                                    || (typeKind == Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.TypeDefinitionKind.Interface)) 
                                    || (typeKind == Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.TypeDefinitionKind.Structure))) {
                            // The abstract check runs only after the kind check passes, so an
                            // abstract class returns false even though its kind is Class.
                            if (typeDefinition.IsAbstract) {
                                return false;
                            }
                            return true;
                        }
                    }
                }
                // Shared exit for every rejected case: null input, a non-type result, a type that
                // is not an ITypeDefinition, or a kind outside class, interface and structure.
                return false;
            }
        }
    }
}
