/*
 * Builds quick-info content providers and resolver results for the token at the context's snapshot
 * offset, using the snapshot reader and the context's containing AST node. Keyword lookup checks
 * that the token is classified as a keyword, then matches its text, ignoring case, against members
 * of the types in the GPL system assembly's keyword namespace, and falls back to a plain
 * language-key lookup. Variable, field and parameter resolution share one chain: find the
 * SimpleName, take the type name from the declaration's As clause or New initializer, look that
 * name up first in referenced assemblies and then in project source files, and build the enclosing
 * constructor, method, property or field as the declaring member. GetParentType decides whether a
 * declarator becomes a local-variable result or a field result. GetKeywordTypeDefinition can also
 * record the keyword token's range on a DotNetContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using QualifiedName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName;
using SimpleName = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation
{
    /// <summary>Provides utility methods for standard parsing tools.</summary>
    internal static class ProviderUtils
    {
        /// <summary>
        /// Picks a provider in priority order: a type-member provider for the first system-assembly
        /// member matching the keyword, then a keyword provider if the language service knows the
        /// token text, otherwise null.
        /// </summary>
        public static GplContentProviderBase GetKeywordProvider(this IDotNetContext context, ILanguageService languageService, IHighlightingStyleRegistry highlightingStyleRegistry)
        {
            var snapshotOffset = context.SnapshotOffset;
            var snapshotReader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (snapshotReader == null)
            {
                return null;
            }

            // A missing token falls back to id 0, which is passed to IsKeywordClassificationType
            // rather than being rejected here.
            var isBeforeKeyword = VBTokenId.IsKeywordClassificationType(snapshotReader.Token?.Id ?? 0);
            if (!isBeforeKeyword)
            {
                return null;
            }

            // Re-reads the same offset with inspectPreviousTokens false, so it matches this same
            // keyword token, and it may set InitializationSnapshotRange as a side effect of this
            // call.
            var typeMembers = context.GetKeywordTypeDefinition();
            if (typeMembers.Length > 0)
            {
                return new GplTypeMemberContentProvider(highlightingStyleRegistry, context.ProjectAssembly, typeMembers.First(), true);
            }

            // Only reached when no system-assembly member matched. isBeforeKeyword is already true
            // at this point, so the condition below depends only on keywordExists.
            var keywordExists = GplKeywordContentProvider.DoesLanguageKeyExist(languageService, snapshotReader.TokenText);
            if (isBeforeKeyword && keywordExists)
            {
                return new GplKeywordContentProvider(languageService, highlightingStyleRegistry, snapshotReader.TokenText);
            }

            return null;
        }

        /// <summary>
        /// Maps the keyword token at the offset to members in the system assembly's keyword
        /// namespace. With inspectPreviousTokens set, a non-keyword token lets the search fall back
        /// to an earlier keyword on the same line. Every failure returns an empty array, never
        /// null.
        /// </summary>
        public static ITypeMemberResolverResult[] GetKeywordTypeDefinition(this IDotNetContext context, bool inspectPreviousTokens = false)
        {
            var snapshotOffset = context.SnapshotOffset;
            var snapshotReader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (snapshotReader == null)
            {
                return new ITypeMemberResolverResult[0];
            }

            var isBeforeKeyword = VBTokenId.IsKeywordClassificationType(snapshotReader.Token?.Id ?? 0);
            if (!isBeforeKeyword && !inspectPreviousTokens)
            {
                return new ITypeMemberResolverResult[0];
            }

            // Only reached when inspectPreviousTokens is true. The loop walks backwards until a
            // keyword token is found, or it stops at the snapshot start or at a line terminator.
            while (!isBeforeKeyword)
            {
                // The reader moves in place, so after the loop TokenText and Token describe the
                // token where the walk stopped, not the original one.
                snapshotReader.GoToPreviousToken();
                if (snapshotReader == null || snapshotReader.Token.Id == VBTokenId.LineTerminator || snapshotReader.IsAtSnapshotStart)
                {
                    break;
                }

                isBeforeKeyword = VBTokenId.IsKeywordClassificationType(snapshotReader.Token?.Id ?? 0);
            }

            // Covers a walk that reached a line terminator or the snapshot start without finding a
            // keyword.
            if (!isBeforeKeyword)
            {
                return new ITypeMemberResolverResult[0];
            }

            var gplSystemAssembly = GetSystemAssembly(context);
            if (gplSystemAssembly == null)
            {
                return new ITypeMemberResolverResult[0];
            }

            var results = new List<TypeMemberResolverResult>();
            // Members from every type in the namespace are collected. A name defined in two types
            // gives two results, and callers such as GetKeywordProvider use only the first.
            foreach (var definition in gplSystemAssembly.KeywordNamespace.Types)
            {
                // The third argument to string.Compare makes the match ignore case, so the token
                // texts "dim" and "Dim" select the same members.
                foreach (var member in definition.Members.Where(m => string.Compare(m.Name, snapshotReader.TokenText, true) == 0))
                {
                    TypeMemberResolverResult result = new TypeMemberResolverResult(member);
                    results.Add(result);
                }
            }
            if (results.Any())
            {
                // The range is recorded only on the concrete DotNetContext and only when none was
                // set. Later calls leave an existing range unchanged.
                var dnc = context as DotNetContext;
                if (null != dnc)
                {
                    if (!dnc.InitializationSnapshotRange.HasValue)
                    {
                        dnc.InitializationSnapshotRange = new TextSnapshotRange(snapshotReader.Snapshot, snapshotReader.Token.TextRange);
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Produces a local-variable result. It returns null for class-level declarators, which
        /// GetTypeMemberResolverResult handles instead. For the same input, at most one of the two
        /// methods returns a non-null result.
        /// </summary>
        public static IVariableResolverResult GetVariableDeclarationResult(this IDotNetContext context)
        {
            if (!GetVariableOrTypeResolverInformation(context, out ITypeDefinition typeDefinition, out SimpleName simpleName, out VariableDeclarator variableDeclaration, out string typeName, out ITypeMemberDefinition typeMemberDefinition))
            {
                return null;
            }

            if (GetParentType(variableDeclaration))
            {
                return null;
            }

            // typeMemberDefinition may be null here, because the shared resolver ignores whether
            // an enclosing member was found.
            var variable = new VariableDefinition(typeDefinition, simpleName.Text, typeMemberDefinition, simpleName, false, false);
            return new VariableResolverResult(variable);
        }

        /// <summary>
        /// Produces a field result for a declarator that GetParentType places directly in a
        /// top-level class. For other declarators, and for any input where the shared resolution
        /// fails, it returns null.
        /// </summary>
        public static ITypeMemberResolverResult GetTypeMemberResolverResult(this IDotNetContext context)
        {
            if (!GetVariableOrTypeResolverInformation(context, out ITypeDefinition typeDefinition, out SimpleName simpleName, out VariableDeclarator variableDeclaration, out string typeName, out ITypeMemberDefinition typeMemberDefinition))
            {
                return null;
            }

            if (!GetParentType(variableDeclaration))
            {
                return null;
            }

            // The field's text range covers the whole declarator node, which is the name's parent
            // and includes its type or initializer. The key and navigation offset come from that
            // node's own source location.
            var field = new FieldDefinition
            {
                declaringType = typeDefinition,
                name = simpleName.Text,
                sourceFileLocation = new SourceFileLocation(simpleName.Parent.GetSourceLocation().Key, new TextRange(simpleName.Parent.StartOffset.Value, simpleName.Parent.EndOffset.Value), simpleName.Parent.GetSourceLocation().NavigationOffset)
            };
            return new TypeMemberResolverResult(field);
        }

        /// <summary>
        /// First stage shared by the variable and field results. It fills the out values in order
        /// and returns false at the first missing piece, leaving the later outs null.
        /// </summary>
        private static bool GetVariableOrTypeResolverInformation(this IDotNetContext context, out ITypeDefinition typeDefinition, out SimpleName simpleName, out VariableDeclarator variableDeclaration, out string typeName, out ITypeMemberDefinition typeMemberDefinition)
        {
            typeDefinition = null;
            simpleName = null;
            variableDeclaration = null;
            typeName = null;
            typeMemberDefinition = null;

            var snapshotOffset = context.SnapshotOffset;
            var snapshotReader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (snapshotReader == null)
            {
                return false;
            }

            if (snapshotReader.Token == null)
            {
                return false;
            }

            // When the offset lies on a declarator inside a local declaration, the containing node
            // is the declarator rather than its name. This step finds the declaration child that
            // starts at the token's offset and takes its SimpleName child.
            var node = context.ContainingAstNode;
            if (node is VariableDeclarator)
            {
                var localVariableDeclaration = node.Parent as LocalVariableDeclaration;
                if (localVariableDeclaration != null)
                {
                    var identifier = localVariableDeclaration.Children.FirstOrDefault(c => c.StartOffset == snapshotReader.Token.StartOffset);
                    if (identifier != null)
                    {
                        node = identifier.Children.FirstOrDefault(c => c is SimpleName);
                    }
                }
            }

            simpleName = node as SimpleName;
            if (simpleName == null)
            {
                return false;
            }

            // Names whose parent is not a VariableDeclarator, such as parameter names, stop here.
            variableDeclaration = simpleName.Parent as VariableDeclarator;
            if (variableDeclaration == null)
            {
                return false;
            }

            // The type comes from an explicit As clause or, for a declaration like Dim x = New
            // Foo(), from the New expression.
            if (!GetTypeName(variableDeclaration, out typeName))
            {
                return false;
            }
            if (!GetTypeDefinition(context, typeName, out typeDefinition))
            {
                return false;
            }

            // The result is ignored, so success here does not need an enclosing member.
            GetTypeMemberDefinition(context, typeDefinition, out typeMemberDefinition);

            return true;
        }


        /// <summary>
        /// Wraps GetVariableDeclarationResult and returns null whenever that method finds no local
        /// variable.
        /// </summary>
        public static GplVariableContentProvider GetVariableDeclarationProvider(this IDotNetContext context, ILanguageService languageService, IHighlightingStyleRegistry highlightingStyleRegistry)
        {
            var variableInfo = GetVariableDeclarationResult(context);
            if (variableInfo == null)
            {
                return null;
            }

            return new GplVariableContentProvider(highlightingStyleRegistry, context.ProjectAssembly, variableInfo, true);
           
        }

        /// <summary>
        /// Wraps GetParameterDeclarationResult and returns null whenever that method does.
        /// </summary>
        public static GplParameterContentProvider GetParameterDeclarationProvider(this IDotNetContext context, ILanguageService languageService, IHighlightingStyleRegistry highlightingStyleRegistry)
        {
            var parameterInfo = GetParameterDeclarationResult(context);
            if (parameterInfo == null)
            {
                return null;
            }

            return new GplParameterContentProvider(highlightingStyleRegistry, context.ProjectAssembly, parameterInfo, true);

        }

        /// <summary>
        /// Unlike the variable path, this needs the containing node itself to be the SimpleName,
        /// and it fails when no constructor, method, property or field encloses it.
        /// </summary>
        public static ParameterResolverResult GetParameterDeclarationResult(this IDotNetContext context)
        {
            var snapshotOffset = context.SnapshotOffset;
            var snapshotReader = snapshotOffset.Snapshot.GetReader(snapshotOffset.Offset);
            if (snapshotReader == null)
            {
                return null;
            }

            var simpleName = context.ContainingAstNode as SimpleName;
            if (simpleName == null)
            {
                return null;
            }

            var parameterDeclaration = simpleName.Parent as ParameterDeclaration;
            if (parameterDeclaration == null)
            {
                return null;
            }

            string typeName;
            if (!GetTypeName(parameterDeclaration, out typeName))
            {
                return null;
            }

            ITypeDefinition typeDefinition;
            if (!GetTypeDefinition(context, typeName, out typeDefinition))
            {
                return null;
            }

            ITypeMemberDefinition typeMemberDefinition;
            if (!GetTypeMemberDefinition(context, typeDefinition, out typeMemberDefinition))
            {
                return null;
            }

            var parameter = new ParameterDefinition
            {
                declaringMember = typeMemberDefinition,
                name = simpleName.Text
            };
            // The range covers only the parameter name. The file key is taken from the declaring
            // member's location, so navigation goes to that member's file.
            var typeRange = new TextRange(simpleName.StartOffset.Value, simpleName.EndOffset.Value);
            parameter.sourceFileLocation = new SourceFileLocation(typeMemberDefinition.SourceFileLocation.Key, typeRange, typeRange.StartOffset);

            return new ParameterResolverResult(parameter);
        }



        /// <summary>
        /// An explicit type wins. The initializer is consulted only when the Type has no
        /// identifiers or is null.
        /// </summary>
        private static bool GetTypeName(VariableDeclarator variableDeclarator, out string typeName)
        {
            var result = GetTypeName(variableDeclarator.Type, out typeName);
            if (!result)
            {
                result = GetTypeName(variableDeclarator.Initializer, out typeName);
            }

            return result;
        }

        private static bool GetTypeName(ParameterDeclaration parameterDeclaration, out string typeName)
        {
            var result = GetTypeName(parameterDeclaration.Type, out typeName);
            if (!result)
            {
                result = GetTypeName(parameterDeclaration.Initializer, out typeName);
            }

            return result;
        }

        /// <summary>
        /// Only the last identifier is kept, so a qualified name with identifiers System, Text and
        /// StringBuilder yields "StringBuilder".
        /// </summary>
        private static bool GetTypeName(QualifiedName name, out string typeName)
        {
            typeName = null;

            if (name == null)
            {
                return false;
            }

            if (name.Identifiers.Count == 0)
            {
                return false;
            }

            typeName = name.Identifiers.Last().Text;
            return true;
        }

        /// <summary>
        /// Only object-creation initializers give a type name. Literals, method calls and other
        /// expressions return false.
        /// </summary>
        private static bool GetTypeName(Expression expression, out string typeName)
        {
            typeName = null;

            var objectCreationExpression = expression as ObjectCreationExpression;
            if (objectCreationExpression == null || objectCreationExpression.Type.Identifiers.Count == 0)
            {
                return false;
            }

            typeName = objectCreationExpression.Type.Identifiers.Last().Text;
            return true;
        }

        /// <summary>
        /// Searches the global namespace of each referenced assembly, stopping at the first hit.
        /// Only when nothing is found there does it search the project's source files, also
        /// stopping at the first match.
        /// </summary>
        private static bool GetTypeDefinition(IDotNetContext context, string typeName, out ITypeDefinition typeDefinition)
        {
            typeDefinition = null;

            foreach (IProjectAssemblyReference assemblyReference in context.ProjectAssembly.AssemblyReferences)
            {
                typeDefinition = assemblyReference.Assembly.GlobalNamespace.Types[typeName, false];
                if (typeDefinition != null)
                {
                    break;
                }
            }

            if (typeDefinition == null)
            {
                foreach (ISourceFile sourceFile in context.ProjectAssembly.SourceFiles)
                {
                    typeDefinition = sourceFile.TypeDefinitions[typeName, false];
                    if (typeDefinition != null)
                    {
                        break;
                    }
                }
            }

            return typeDefinition != null;
        }

        /// <summary>
        /// Walks up from the containing node and builds a new definition for the nearest enclosing
        /// constructor, method, property or field declaration, named by that node's Value. It
        /// returns false when the walk reaches the root without a match.
        /// </summary>
        private static bool GetTypeMemberDefinition(IDotNetContext context, ITypeDefinition typeDefinition, out ITypeMemberDefinition typeMemberDefinition)
        {
            typeMemberDefinition = null;

            var node = context.ContainingAstNode;
            while (node != null && typeMemberDefinition == null)
            {
                switch (node.Id)
                {
                    case AstNodeId.ConstructorDeclaration:
                        typeMemberDefinition = new ConstructorDefinition{declaringType = typeDefinition, name = node.Value, sourceFileLocation = GetSourceLocation(node)};
                        break;

                    case AstNodeId.MethodDeclaration:
                        typeMemberDefinition = new MethodDefinition{declaringType = typeDefinition, name = node.Value, sourceFileLocation = GetSourceLocation(node)};
                        break;

                    case AstNodeId.PropertyDeclaration:
                        typeMemberDefinition = new PropertyDefinition{declaringType = typeDefinition, name = node.Value, sourceFileLocation = GetSourceLocation(node)};
                        break;

                    case AstNodeId.FieldDeclaration:
                        typeMemberDefinition = new FieldDefinition{declaringType = typeDefinition, name = node.Value, sourceFileLocation = GetSourceLocation(node)};
                        break;
                }

                // The node advances even after a match, and the loop condition then ends the walk.
                node = node.Parent;
            }

            return typeMemberDefinition != null;
        }

        /// <summary>
        /// Nodes that do not derive from AstNodeBase get a null location.
        /// </summary>
        private static ISourceFileLocation GetSourceLocation(this IAstNode node)
        {
            var astNode = node as AstNodeBase;
            if (astNode == null)
            {
                return null;
            }

            return astNode.GetSourceFileLocation();
        }

        /// <summary>
        /// Takes the first assembly reference whose assembly is a GplSystemAssembly. Keyword lookup
        /// returns no results when the project has none.
        /// </summary>
        private static GplSystemAssembly GetSystemAssembly(IDotNetContext context)
        {
            var projectReference = context.ProjectAssembly.AssemblyReferences.FirstOrDefault(a => a.Assembly is GplSystemAssembly);
            return projectReference?.Assembly as GplSystemAssembly;
        }

        /// <summary>
        /// Returns true only when the walk up from the declarator reaches a ClassDeclaration whose
        /// parent is the tree root (a top-level class) before any method, constructor or property
        /// declaration. Any of those, or a nested ClassDeclaration, stops the walk with false. Despite the
        /// local's name, true marks a class-level declaration, which callers treat as a field.
        /// </summary>
        private static bool GetParentType(VariableDeclarator variableDeclaration)
        {
            var isMethodVariable = false;
            var node = variableDeclaration.Parent;
            while (node != null)
            {
                // Method and class checks compare exact runtime types, while constructor and
                // property declarations are recognized by node Id.
                var nodeTypeMethod = node.GetType();
                if (nodeTypeMethod == typeof(MethodDeclaration) || node.Id == AstNodeId.ConstructorDeclaration || node.Id == AstNodeId.PropertyDeclaration)
                {
                    break;
                }

                if (nodeTypeMethod == typeof(ClassDeclaration))
                {
                    if (node.Parent != variableDeclaration.Root)
                    {
                        break;
                    }

                    isMethodVariable = true;
                    break;
                }

                node = node.Parent;
            }

            return isMethodVariable;
        }
    }
}
