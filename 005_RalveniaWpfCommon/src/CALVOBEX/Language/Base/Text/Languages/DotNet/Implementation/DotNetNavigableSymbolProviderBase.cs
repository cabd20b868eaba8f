namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Implementation;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Shared.Implementation;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
    using ActiproSoftware.Windows.Media;

    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
    using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

    /// <summary>
    /// Represents a base class to use when implementing an <see cref="ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.INavigableSymbolProvider"/> for the <see cref="DotNetLanguage"/>.
    /// </summary>
    public abstract class DotNetNavigableSymbolProviderBase : INavigableSymbolProvider {
        
        private IComparer<INavigableSymbol> navigationSymbolComparer = new NavigableSymbolContentProviderComparer();

        /// <summary>
        /// Adds member-based navigation symbols from the AST.
        /// </summary>
        /// <param name="symbols">A list of <see cref="INavigableSymbol"/> instances to add to.</param>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> that the AST represents.</param>
        /// <param name="astNode">The <see cref="IAstNode"/> from which to add navigation symbols.</param>
        /// <param name="typeSymbol">The type symbol to which members correlate.</param>
        private void AddMemberSymbolsFromAst(IList<INavigableSymbol> symbols, ITextSnapshot snapshot, IAstNode astNode, INavigableSymbol typeSymbol) {
            // NOTE: Since we're searching top-down, it would be more efficient to start from the most specific member
            //       and find type declaration on the way out.  This implementation will still work because it should be virtually impossible
            //       to find multiple symbols in the AST if the start offsets both represent the same navigable symbol.
            if ((astNode != null) && (typeSymbol != null)) {
                // The type symbol's navigation offset is preferred over its range start. This is
                // the point used to locate the deepest AST node at the symbol's position, and the
                // loop below then climbs from there.
                astNode = astNode.FindDescendantNode(typeSymbol.NavigationSnapshotOffset ?? typeSymbol.SnapshotRange.StartOffset);
                TypeDeclaration typeDecl = null;
                // This walks up the parents until the first enclosing class, enum, interface or
                // struct declaration is found. The innermost one wins, so members of a nested type
                // are never mixed with those of its outer type.
                while ((astNode != null) && (typeDecl == null)) {
                    switch (astNode.Id) {
                        case DotNetAstNodeId.ClassDeclaration:
                        case DotNetAstNodeId.EnumerationDeclaration:
                        case DotNetAstNodeId.InterfaceDeclaration:
                        case DotNetAstNodeId.StructureDeclaration:
                            typeDecl = astNode as TypeDeclaration;
                            break;
                    }
                    // The parent is taken even when a declaration has just been found. After the
                    // loop, astNode therefore no longer points at typeDecl, and only typeDecl
                    // should be used.
                    astNode = astNode.Parent;
                }
                if (typeDecl != null) {
                    IEnumerable<IAstNode> typeMemberEnumerable = null;
                    switch (typeDecl.Id) {
                        case DotNetAstNodeId.ClassDeclaration: {
                            ClassDeclaration classDecl = typeDecl as ClassDeclaration;
                            if ((classDecl != null) && (classDecl.Body != null) && (classDecl.Body.HasMembers)) typeMemberEnumerable = classDecl.Body.Members;
                            break;
                        }
                        case DotNetAstNodeId.EnumerationDeclaration: {
                            EnumerationDeclaration enumDecl = typeDecl as EnumerationDeclaration;
                            // Enum body members are exposed with a narrower element type, so they
                            // are cast to IAstNode to share the loop below.
                            if ((enumDecl != null) && (enumDecl.Body != null) && (enumDecl.Body.HasMembers)) typeMemberEnumerable = enumDecl.Body.Members.Cast<IAstNode>();
                            break;
                        }
                        case DotNetAstNodeId.InterfaceDeclaration: {
                            InterfaceDeclaration interfaceDecl = typeDecl as InterfaceDeclaration;
                            if ((interfaceDecl != null) && (interfaceDecl.Body != null) && (interfaceDecl.Body.HasMembers)) typeMemberEnumerable = interfaceDecl.Body.Members;
                            break;
                        }
                        case DotNetAstNodeId.StructureDeclaration: {
                            StructureDeclaration structDecl = typeDecl as StructureDeclaration;
                            if ((structDecl != null) && (structDecl.Body != null) && (structDecl.Body.HasMembers)) typeMemberEnumerable = structDecl.Body.Members;
                            break;
                        }
                    }
                    // A missing body, an empty body, or a node type that matched none of the cases
                    // yields no members. The list is then left untouched.
                    if (typeMemberEnumerable == null) return;
                    foreach (IAstNode typeMemberNode in typeMemberEnumerable) {
                        if (typeMemberNode is TypeMemberDeclaration typeMemberDecl) {
                            // Members without both offsets cannot be navigated to, so they are
                            // skipped rather than handed to CreateTypeMemberSymbol.
                            if ((typeMemberDecl.StartOffset.HasValue) && (typeMemberDecl.EndOffset.HasValue)) {
                                // Create the navigable symbol
                                INavigableSymbol navigableSymbol = CreateTypeMemberSymbol(typeMemberDecl, snapshot);
                                // A derived class may return null to leave a member out of the
                                // list.
                                if (navigableSymbol != null) symbols.Add(navigableSymbol);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds type-based navigation symbols from the AST.
        /// </summary>
        /// <param name="symbols">A list of <see cref="INavigableSymbol"/> instances to add to.</param>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> that the AST represents.</param>
        /// <param name="astNode">The <see cref="IAstNode"/> from which to add navigation symbols.</param>
        private void AddTypeSymbolsFromAst(IList<INavigableSymbol> symbols, ITextSnapshot snapshot, IAstNode astNode) {
            if (astNode != null) {
                // Recursion only goes into containers and into the type kinds that can hold nested
                // types. Delegates and enums are listed but never descended into, and every other
                // node kind, such as a method body, stops the search at that node.
                bool continueSearching = false;
                switch (astNode.Id) {
                    case DotNetAstNodeId.ClassDeclaration:
                    case DotNetAstNodeId.DelegateDeclaration:
                    case DotNetAstNodeId.EnumerationDeclaration:
                    case DotNetAstNodeId.InterfaceDeclaration:
                    case DotNetAstNodeId.StructureDeclaration:
                        if (astNode is TypeDeclaration typeDecl) {
                            // Unnamed or offset-less declarations, as found in incomplete code,
                            // are not listed.
                            if ((typeDecl.StartOffset.HasValue) && (typeDecl.EndOffset.HasValue) && (typeDecl.Name != null)) {
                                // Create the navigable symbol
                                INavigableSymbol navigableSymbol = CreateTypeSymbol(typeDecl, snapshot);
                                if (navigableSymbol != null) {
                                    // Descent into a class, interface or struct happens only when
                                    // its own symbol was created. If CreateTypeSymbol returns
                                    // null, nested types under it are dropped too.
                                    switch (typeDecl.Id) {
                                        case DotNetAstNodeId.ClassDeclaration:
                                        case DotNetAstNodeId.InterfaceDeclaration:
                                        case DotNetAstNodeId.StructureDeclaration:
                                            continueSearching = true;
                                            break;
                                    }
                                    // Types are added in pre-order, outer before nested. The final
                                    // order comes from the sort in GetSymbols anyway.
                                    symbols.Add(navigableSymbol);
                                }
                            }
                        }
                        break;
                    case DotNetAstNodeId.ClassBody:
                    case DotNetAstNodeId.CompilationUnit:
                    case DotNetAstNodeId.InterfaceBody:
                    case DotNetAstNodeId.NamespaceBody:
                    case DotNetAstNodeId.NamespaceDeclaration:
                    case DotNetAstNodeId.StructureBody:
                        continueSearching = true;
                        break;
                }
                if (continueSearching) {
                    if (astNode.HasChildren) {
                        foreach (IAstNode childNode in astNode.Children) {
                            AddTypeSymbolsFromAst(symbols, snapshot, childNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the image key for the given modifiers.
        /// </summary>
        /// <param name="modifiers">The modifiers to evaluate.</param>
        /// <returns>The image key for the given modifiers.</returns>
        internal static string GetModifierImageKey(Modifiers modifiers) {
            // Checks run from most to least restrictive, so a member carrying several access flags
            // gets the key of the tightest one. Private wins over internal, internal over
            // protected, and protected beats public. Only when no access flag is set does the key
            // fall through to "Public".
            if ((modifiers & Modifiers.Private) == Modifiers.Private) return "Private";

            if ((modifiers & Modifiers.Assembly) == Modifiers.Assembly) return "Internal";

            if ((modifiers & Modifiers.Family) == Modifiers.Family) return "Protected";

            // Any value that has both the family and assembly bits set has already matched the
            // family test above. This makes the branch unreachable for such values, but it keeps
            // the mapping explicit.
            if ((modifiers & Modifiers.FamilyOrAssembly) == Modifiers.FamilyOrAssembly) return "Protected";

            return "Public";
        }

        /// <summary>
        /// Gets the fully-qualified name for the type declaration represented by the given AST node.
        /// </summary>
        /// <param name="astNode">The <see cref="IAstNode"/> to evaluate.</param>
        /// <returns>
        /// A <see cref="QualifiedName"/> instance representing the fully-qualified name for the type declaration represented by the <paramref name="astNode"/>.
        /// </returns>
        internal static QualifiedName GetTypeQualifiedName(IAstNode astNode) {
            if (astNode == null) return null;

            // Names are built innermost-first while climbing parents, so each type name is
            // inserted at the front. For example, climbing from Inner inside Outer in namespace
            // A.B gives [Inner], then [Outer, Inner], then [A, B, Outer, Inner].
            QualifiedName result = new QualifiedName();
            while (astNode != null) {
                switch (astNode.Id) {
                    case DotNetAstNodeId.ClassDeclaration:
                        if (astNode is ClassDeclaration classDecl) {
                            if (classDecl.Name != null) {
                                // Names are cloned so that adding type arguments below never
                                // changes the declaration's own SimpleName in the AST.
                                SimpleName className = (SimpleName)classDecl.Name.Clone();
                                result.Identifiers.Insert(0, className);
                                if (classDecl.HasTypeParameters) {
                                    foreach (TypeParameter typeParameter in classDecl.TypeParameters) {
                                        // Type parameters become type arguments on the cloned
                                        // name, so a generic class declared as List<T> is named
                                        // with T as its argument.
                                        if (typeParameter != null) className.TypeArguments.Add(new QualifiedName(null, false, new SimpleName(typeParameter.Name)));
                                    }
                                }
                            }
                        }
                        break;
                    case DotNetAstNodeId.DelegateDeclaration:
                        if (astNode is DelegateDeclaration delegateDecl) {
                            if (delegateDecl.Name != null) {
                                SimpleName methodName = (SimpleName)delegateDecl.Name.Clone();
                                result.Identifiers.Insert(0, methodName);
                                if (delegateDecl.HasTypeParameters) {
                                    foreach (TypeParameter typeParameter in delegateDecl.TypeParameters) {
                                        if (typeParameter != null) methodName.TypeArguments.Add(new QualifiedName(null, false, new SimpleName(typeParameter.Name)));
                                    }
                                }
                            }
                        }
                        break;
                    case DotNetAstNodeId.EnumerationDeclaration:
                        if (astNode is EnumerationDeclaration enumDecl) {
                            if (enumDecl.Name != null) {
                                SimpleName enumName = (SimpleName)enumDecl.Name.Clone();
                                result.Identifiers.Insert(0, enumName);
                            }
                        }
                        break;
                    case DotNetAstNodeId.InterfaceDeclaration:
                        if (astNode is InterfaceDeclaration interfaceDecl) {
                            if (interfaceDecl.Name != null) {
                                SimpleName interfaceName = (SimpleName)interfaceDecl.Name.Clone();
                                result.Identifiers.Insert(0, interfaceName);
                                if (interfaceDecl.HasTypeParameters) {
                                    foreach (TypeParameter typeParameter in interfaceDecl.TypeParameters) {
                                        if (typeParameter != null) interfaceName.TypeArguments.Add(new QualifiedName(null, false, new SimpleName(typeParameter.Name)));
                                    }
                                }
                            }
                        }
                        break;
                    case DotNetAstNodeId.NamespaceDeclaration:
                        if (astNode is NamespaceDeclaration namespaceDecl) {
                            if ((namespaceDecl.Name != null) && (namespaceDecl.Name.HasIdentifiers)) {
                                // Namespace parts are inserted in their own order at the front.
                                // "A.B" yields A at index 0 and B at index 1, ahead of the names
                                // already collected. An enclosing namespace met later is inserted
                                // before these parts in the same way.
                                int index = 0;
                                foreach (SimpleName identifier in namespaceDecl.Name.Identifiers) {
                                    result.Identifiers.Insert(index++, (SimpleName)identifier.Clone());
                                }
                            }
                        }
                        break;
                    case DotNetAstNodeId.StructureDeclaration:
                        if (astNode is StructureDeclaration structDecl) {
                            if (structDecl.Name != null) {
                                SimpleName structName = (SimpleName)structDecl.Name.Clone();
                                result.Identifiers.Insert(0, structName);
                                if (structDecl.HasTypeParameters) {
                                    foreach (TypeParameter typeParameter in structDecl.TypeParameters) {
                                        if (typeParameter != null) structName.TypeArguments.Add(new QualifiedName(null, false, new SimpleName(typeParameter.Name)));
                                    }
                                }
                            }
                        }
                        break;
                }
                astNode = astNode.Parent;
            }
            // When no ancestor is a recognized declaration, the result is an empty name rather
            // than null. Null is returned only for a null node.
            return result;
        }

        /// <summary>
        /// Creates a navigation symbol for a type member in the AST based upon the provided type member declaration.
        /// </summary>
        /// <param name="memberDecl">The <see cref="TypeMemberDeclaration"/> associated with the symbol to create.</param>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> that the AST represents.</param>
        /// <returns>An <see cref="INavigableSymbol"/> or <c>null</c>.</returns>
        protected abstract INavigableSymbol CreateTypeMemberSymbol(TypeMemberDeclaration memberDecl, ITextSnapshot snapshot);

        /// <summary>
        /// Creates a navigation symbol for a type in the AST based upon the provided type declaration.
        /// </summary>
        /// <param name="typeDecl">The <see cref="TypeDeclaration"/> providing source information.</param>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> that the AST represents.</param>
        /// <returns>An <see cref="INavigableSymbol"/> or <c>null</c>.</returns>
        protected abstract INavigableSymbol CreateTypeSymbol(TypeDeclaration typeDecl, ITextSnapshot snapshot);

        /// <summary>
        /// Gets the type and member symbols for the specified context.
        /// </summary>
        /// <param name="context">An <see cref="INavigableRequestContext"/> describing the context in which this provider was invoked.</param>
        /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/> value indicating the user's position in the current snapshot.</param>
        /// <param name="parentSymbol">The symbol used to configure the <see cref="INavigableSymbolSet"/>.</param>
        /// <returns>
        /// An <see cref="INavigableSymbolSet"/> containing the available type and member symbols.
        /// </returns>
        public virtual INavigableSymbolSet GetSymbols(INavigableRequestContext context, TextSnapshotOffset snapshotOffset, INavigableSymbol parentSymbol) {
            if (context == null) throw new ArgumentNullException(nameof(context));
            // An offset whose position was deleted in the snapshot cannot be resolved, so it is
            // rejected instead of yielding an empty set.
            if (snapshotOffset.IsDeleted) throw new ArgumentOutOfRangeException(nameof(snapshotOffset));

            // Only the symbol selector context is served. Any other context, a document that is
            // not a code document, or missing parse data all give an empty set.
            if (context == NavigableRequestContexts.NavigableSymbolSelector) {
                ICodeDocument codeDoc = snapshotOffset.Snapshot.Document as ICodeDocument;
                if (codeDoc != null) {
                    IDotNetParseData parseData = codeDoc.ParseData as IDotNetParseData;
                    if ((parseData != null) && (parseData.Ast != null)) {
                        List<INavigableSymbol> symbols = new List<INavigableSymbol>();

                        // With a parent symbol, the members of that type are listed. Without one,
                        // the types in the file are listed.
                        if (parentSymbol != null) {
                            // The snapshot the parse data was built from is preferred, because AST
                            // offsets refer to that snapshot, which may be older than the
                            // caller's. The caller's snapshot is used only when the parse data has
                            // none.
                            AddMemberSymbolsFromAst(symbols, parseData.Snapshot ?? snapshotOffset.Snapshot, parseData.Ast, parentSymbol);
                        }else {
                            AddTypeSymbolsFromAst(symbols, parseData.Snapshot ?? snapshotOffset.Snapshot, parseData.Ast);
                        }

                        // Sorting is done with the shared content comparer, so the dropdown order
                        // does not depend on where declarations appear in the file.
                        symbols.Sort(navigationSymbolComparer);

                        return new NavigableSymbolSet(symbols);
                    }
                }
            }

            return new NavigableSymbolSet(null);
        }
    }
}
