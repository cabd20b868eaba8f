/*
 * Resolves a simple name against declarations that appear earlier in the syntax tree: query range
 * variables, local variable declarations in statement lists, non-alias using directives of a
 * compilation unit or namespace body, and the resource variables of a using statement. Each
 * TryResolve method walks its container in source order, matches the name, and on success sets a
 * type scope and/or variable scope on the ResolverScopeManager it was given, returning true so the
 * caller can stop searching. Type lookups run in cloned scope managers, and their results are
 * copied back only when they succeed. CollectRangeVariables and
 * CreateTypeDefinitionForRangeVariables supply the range variables visible to a query operator and
 * the type built from a set of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;
using UsingDirective = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.UsingDirective;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Specifies the base class for a resolver.
	/// </summary>
	internal abstract partial class ResolverBase : IResolver
	{

        /// <summary>
        /// Matches one query range variable declarator against variableName and, on a match, works
        /// out its type and sets up the variable scope. When sourceExpression is given, the type
        /// comes from that expression and is then wrapped into a grouping or an enumerable.
        /// Otherwise the type comes from the declarator, first from its explicit Type and then from
        /// its Source. Returns true on any name match, even when no type could be found. Returns
        /// false when the declarator is null or its name differs.
        /// </summary>
        private bool TryResolveNameInAstRangeVariableDeclarator(ResolverScopeManager scopeManager, QueryOperator queryOp, RangeVariableDeclarator variableDecl, Expression sourceExpression, Expression keyExpression, bool allowAggregationFunctions, bool useItemType, string variableName) {
            if (variableDecl != null) {
                // A null Name leaves the local name null, and the implicit-name step below may
                // then derive one from Source.
                string localVariableName = (variableDecl.Name == null ? null : variableDecl.Name.Text);
                if ((string.IsNullOrEmpty(localVariableName)) && (variableDecl.Source != null)) {
                    Expression expression = variableDecl.Source;
                    // The expression is a local copy passed by ref, so the helper cannot replace
                    // variableDecl.Source. If the helper fails, the name is discarded so that an
                    // unnamed declarator cannot match.
                    if (!TryGetImplicitPropertyDefinitionData(allowAggregationFunctions, ref localVariableName, ref expression)) {
                        localVariableName = null;
                    }
                }
                
                // Null or empty names never match, so a declarator without an explicit or derived
                // name binds nothing.
                if ((!string.IsNullOrEmpty(localVariableName)) && (AreStringsEqual(localVariableName, variableName))) {
                    // The containing member definition is created once and reused for type
                    // resolution and for the variable scope below.
                    ITypeMemberDefinition containingMemberDefinition = CreateContainingTypeMemberDefinition(scopeManager, queryOp);

                    ITypeDefinition variableType = null;
                    // A supplied sourceExpression overrides the declarator's own Type and Source.
                    // With useItemType, the variable takes the element type of that expression
                    // rather than the expression's own type.
                    if (sourceExpression != null) {
                        if (useItemType)
                            variableType = GetAstEnumerableItemTypeDefinition(scopeManager, queryOp, sourceExpression, true);
                        else
                            variableType = ResolveToTypeDefinition(scopeManager, sourceExpression);
                    }
                    else {
                        // An explicit declared type takes priority; Source is only consulted when
                        // it is missing or fails to resolve.
                        if (variableDecl.Type != null)
                            variableType = ResolveToTypeDefinition(scopeManager, containingMemberDefinition, variableDecl.Type.CreateTypeReference());

                        if (variableType == null) {
                            if (variableDecl.Source != null) {
                                if (useItemType) {
                                    variableType = GetAstEnumerableItemTypeDefinition(scopeManager, queryOp, variableDecl.Source, true);
                                } else {
                                    // With aggregation functions allowed, an invocation source is
                                    // first unwrapped by the implicit-property helper and the
                                    // resulting expression is resolved. If that gives no type, the
                                    // whole Source is resolved instead.
                                    if ((allowAggregationFunctions) && (variableDecl.Source.Id == AstNodeId.InvocationExpression)) {
                                        Expression tempExpression = variableDecl.Source;
                                        string tempVariableName = null;
                                        if (TryGetImplicitPropertyDefinitionData(allowAggregationFunctions, ref tempVariableName, ref tempExpression)) {
                                            variableType = ResolveToTypeDefinition(scopeManager, tempExpression);
                                        }
                                    }

                                    if (variableType == null) {
                                        variableType = ResolveToTypeDefinition(scopeManager, variableDecl.Source);
                                    }
                                }
                            }
                        }
                    }
                    // When sourceExpression was supplied, the single item type becomes a
                    // collection type. With a keyExpression it becomes a grouping built from the
                    // item type and the key's type, using System.Object when the key cannot be
                    // resolved. Without a key it becomes an enumerable of the item type. For
                    // example, item type Customer with a string key gives a grouping over string
                    // and Customer, and with no key it gives an enumerable of Customer.
                    if (sourceExpression != null) {
                        if (variableType != null) {
                            if (keyExpression != null) {
                                ITypeDefinition keyTypeDefinition = ResolveToTypeDefinition(scopeManager, keyExpression);
                                ITypeReference groupingTypeReference = variableType.MakeGrouping(keyTypeDefinition ?? TypeReference.SystemObject);
                                // If MakeGrouping returns null, the plain item type is kept as the
                                // variable's type.
                                if (groupingTypeReference != null)
                                    variableType = ResolveToTypeDefinition(scopeManager, containingMemberDefinition, groupingTypeReference);
                            }
                            else
                                variableType = MakeEnumerable(scopeManager, variableType);
                        }
                    }
                    
                    // The type scope is set only when a type was found. The variable scope below
                    // is set either way, and the second argument records whether the type was
                    // found.
                    if (variableType != null)
                        scopeManager.InitializeTypeScope(variableType, false);
                    
                    // Returning true here ends the caller's search at this declarator, even when
                    // variableType is null.
                    scopeManager.InitializeVariableScope(variableName, (variableType != null), containingMemberDefinition, variableDecl.Name, true, false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a local variable named variableName among the statements of a body-like
        /// container, scanning them in order. Only the container kinds in the switch are searched;
        /// any other kind yields no statements, so the method returns false. endOffset, when given,
        /// bounds the scan by source position.
        /// </summary>
        private bool TryResolveNameInAstStatements(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, int? endOffset, string variableName) {
            if (containingAstNode != null) {
                IEnumerable<Statement> statements = null;
                // Each case re-checks the Id with an as-cast; a node whose Id matches but whose
                // type does not leaves statements null.
                switch (containingAstNode.Id) {
                    case AstNodeId.AccessorBody: {
                        AccessorBody containingNode = containingAstNode as AccessorBody;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.AnonymousMethodExpression: {
                        AnonymousMethodExpression containingNode = containingAstNode as AnonymousMethodExpression;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.BlockStatement: {
                        BlockStatement containingNode = containingAstNode as BlockStatement;
                        if (containingNode != null)
                            statements = containingNode.ChildStatements;
                        break;
                    }
                    case AstNodeId.ConstructorBody: {
                        ConstructorBody containingNode = containingAstNode as ConstructorBody;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.LambdaExpression: {
                        LambdaExpression containingNode = containingAstNode as LambdaExpression;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.MethodBody: {
                        MethodBody containingNode = containingAstNode as MethodBody;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.OperatorBody: {
                        OperatorBody containingNode = containingAstNode as OperatorBody;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                    case AstNodeId.SwitchSection: {
                        SwitchSection containingNode = containingAstNode as SwitchSection;
                        if (containingNode != null)
                            statements = containingNode.Statements;
                        break;
                    }
                }
                
                if (statements != null) {
                    foreach (Statement statement in statements) {
                        if (statement != null) {
                            // A declaration at or after the original node is not visible to it.
                            // This break only fires when astNode itself is one of the listed
                            // statements; for a more deeply nested node, endOffset is what limits
                            // the scan.
                            if (statement == astNode)
                                break; // Stop when we hit our original node

                            // For example, with endOffset 120, the first statement starting at
                            // offset 120 or later ends the scan. A statement with no StartOffset
                            // is never cut off by this check.
                            if ((endOffset != null) && (statement.StartOffset != null) && (statement.StartOffset.Value >= endOffset.Value))
                                break;

                            // Handle variable declarators
                            if (statement.Id == AstNodeId.LocalVariableDeclaration) {
                                LocalVariableDeclaration variableDeclaration = statement as LocalVariableDeclaration;
                                if ((variableDeclaration != null) && (variableDeclaration.HasDeclarators)) {
                                    foreach (VariableDeclarator declarator in variableDeclaration.Declarators) {
                                        // The declaration's parent, which is the container, is
                                        // used to build the containing member definition. The
                                        // first declarator whose name matches wins, because that
                                        // method returns true on any name match.
                                        if (this.TryResolveNameInAstVariableDeclarator(scopeManager, variableDeclaration.Parent, declarator, variableName, null, false, out _))
                                            return true;
                                    }
                                }
                            }
                            
                            // Every non-null statement, declarations included, is also handed
                            // whole to TryResolveNameInAstNestedExpression, and a match there also
                            // ends the search.
                            if (this.TryResolveNameInAstNestedExpression(scopeManager, statement, variableName))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves simpleName through the non-alias using directives that precede astNode among
        /// the members of a compilation unit or namespace body. If a directive's name resolves to a
        /// namespace, the method looks in it for a type, then a nested namespace, then a standard
        /// module member. If it resolves to a type, the method looks for a member of that type, for
        /// imported types or static imports only. The first success copies its results into
        /// scopeManager and returns true. Other container kinds return false.
        /// </summary>
        private bool TryResolveNameInAstUsingDirective(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
            if (containingAstNode != null) {
                IEnumerable<IAstNode> members = null;
                switch (containingAstNode.Id) {
                    case AstNodeId.CompilationUnit: {
                        CompilationUnit containingNode = containingAstNode as CompilationUnit;
                        if (containingNode != null)
                            members = containingNode.Members;
                        break;
                    }
                    case AstNodeId.NamespaceBody: {
                        NamespaceBody containingNode = containingAstNode as NamespaceBody;
                        if (containingNode != null)
                            members = containingNode.Members;
                        break;
                    }
                }
                
                if (members != null) {
                    foreach (IAstNode member in members) {
                        if (member != null) {
                            // Directives that come after the node being resolved are not in effect
                            // for it.
                            if (member == astNode)
                                break; // Stop when we hit our original node

                            if (member.Id == AstNodeId.UsingDirectiveSection) {
                                UsingDirectiveSection section = member as UsingDirectiveSection;
                                if ((section != null) && (section.HasDirectives)) {
                                    foreach (UsingDirective directive in section.Directives) {
                                        // Aliased directives are skipped here.
                                        if ((directive != null) && (directive.Alias == null)) {
                                            // The directive's name is resolved in a clone rooted
                                            // at the container's parent, so the lookup starts from
                                            // the enclosing scope rather than from inside the
                                            // container that holds the directive.
                                            ResolverScopeManager tempScopeManager = scopeManager.Clone(containingAstNode.Parent);
                                            if (this.ResolveQualifiedName(tempScopeManager, directive.Name)) {
                                                // A second clone of the original manager takes over
                                                // the directive's results. All further searches run
                                                // in it, so scopeManager changes only when one of
                                                // them matches.
                                                ResolverScopeManager tempScopeManager1 = scopeManager.Clone();
                                                tempScopeManager1.CopyResultsFrom(tempScopeManager);
                                                IResolverResultSet resultSet = tempScopeManager1.CreateResultSet(true);
                                                // Only the first result decides whether the
                                                // directive named a namespace or something else.
                                                if ((resultSet != null) && (resultSet.Results.Count > 0)) {
                                                    if (resultSet.Results[0] is INamespaceResolverResult) {
                                                        if (tempScopeManager1.FindType(simpleName, TypeSearchScope.Default)) {
                                                            scopeManager.CopyResultsFrom(tempScopeManager1);
                                                            return true;
                                                        }

                                                        // Nested namespaces are matched by text alone, so a
                                                        // name with type arguments is never taken as a
                                                        // namespace.
                                                        if ((this.CanResolveImportedChildNamespaces) && (!simpleName.HasTypeArguments) && (tempScopeManager1.FindNestedNamespace(simpleName.Text))) {
                                                            scopeManager.CopyResultsFrom(tempScopeManager1);
                                                            return true;
                                                        }

                                                        if ((this.CanResolveStandardModules) && (tempScopeManager1.FindStandardModuleMember(simpleName))) {
                                                            scopeManager.CopyResultsFrom(tempScopeManager1);
                                                            return true;
                                                        }
                                                    }
                                                    else {
                                                        // A static using directive carries Modifiers.Static.
                                                        // It allows member lookup even when
                                                        // CanResolveImportedTypes is off.
                                                        bool isStaticImport = ((directive.Modifiers & Modifiers.Static) == Modifiers.Static);

                                                        if (((this.CanResolveImportedTypes) || (isStaticImport)) && (resultSet.Results[0] is ITypeResolverResult)) {
                                                            // The type scope is marked as non-instance before
                                                            // its members are searched.
                                                            tempScopeManager1.SetTypeScopeIsInstance(false);
                                                            // The filter rejects extension methods only for
                                                            // static imports. With an ordinary imported type,
                                                            // every member passes.
                                                            if (tempScopeManager1.FindTypeMember(simpleName, false, delegate(ITypeMemberDefinition m) {
                                                                // We must skip extension methods during a static using directive lookup
                                                                return ((!isStaticImport) || (!m.IsExtension));
                                                            })) {
                                                                scopeManager.CopyResultsFrom(tempScopeManager1);
                                                                return true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves a name against the variables declared in a using statement's resource
        /// acquisition. It applies only when astNode is that statement's child statement, so the
        /// variables are visible in the body. Names with type arguments never match. A resource
        /// given as a plain expression rather than a VariableDeclarationExpression declares
        /// nothing, and the method returns false.
        /// </summary>
        private bool TryResolveNameInAstUsingStatement(ResolverScopeManager scopeManager, IAstNode containingAstNode, IAstNode astNode, ISimpleName simpleName) {
            if (!simpleName.HasTypeArguments) {
                if (containingAstNode is UsingStatement usingStatement) {
                    if (usingStatement.ChildStatement == astNode) {
                        if (usingStatement.ResourceAcquisition is VariableDeclarationExpression variableDeclarationExpression) {
                            foreach (VariableDeclarator declarator in variableDeclarationExpression.Declarators) {
                                // The using statement's parent serves as the containing node, and
                                // the first declarator whose name matches ends the search.
                                if (this.TryResolveNameInAstVariableDeclarator(scopeManager, usingStatement.Parent, declarator, simpleName.Text, null, false, out _))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Matches a variable declarator by name and types the variable from the first source that
        /// applies. The sources are tried in order: the explicit Type, the Initializer expression,
        /// the item type of enumerableExpression, and then the parameter type inferred for an
        /// invoked argument. If none applies, the variable falls back to the native Object type.
        /// Returns true on a name match unless even that fallback fails. isObjectFallback is true
        /// only when the Object fallback was used.
        /// </summary>
        private bool TryResolveNameInAstVariableDeclarator(ResolverScopeManager scopeManager, IAstNode containingAstNode, VariableDeclarator variableDecl, string variableName, Expression enumerableExpression, bool allowObjectFallback, out bool isObjectFallback) {
            isObjectFallback = false;
            if ((variableDecl != null) && (variableDecl.Name != null) && (AreStringsEqual(variableDecl.Name.Text, variableName))) {
                // An explicit type ends the method here. The variable scope is created even if the
                // type name fails to resolve, with tempResult recording the failure and IsDynamic
                // passed through.
                if (variableDecl.Type != null) {
                    ITypeMemberDefinition containingMemberDefinition = CreateContainingTypeMemberDefinition(scopeManager, containingAstNode);
                    ResolverScopeManager tempScopeManager = scopeManager.Clone(variableDecl.Parent);
                    bool tempResult = this.ResolveQualifiedName(tempScopeManager, variableDecl.Type);
                    if (tempResult)
                        scopeManager.CopyResultsFrom(tempScopeManager);
                    scopeManager.InitializeVariableScope(variableName, tempResult, containingMemberDefinition, variableDecl.Name, false, variableDecl.Type.IsDynamic);
                    return true;
                }
                
                if (variableDecl.Initializer != null) {
                    ITypeMemberDefinition containingMemberDefinition = CreateContainingTypeMemberDefinition(scopeManager, containingAstNode);
                    ResolverScopeManager tempScopeManager = scopeManager.Clone(variableDecl.Parent);
                    // The initializer is resolved in a clone rooted at the declarator's parent,
                    // and its result type becomes the variable's type.
                    bool tempResult = this.ResolveAstExpression(tempScopeManager, variableDecl.Initializer);
                    if (tempResult) {
                        scopeManager.CopyResultsFrom(tempScopeManager);
                        
                        // *** START - Added for C# 6 Null Conditional Operators
                        scopeManager.ContainsNullConditionalOperator = tempScopeManager.ContainsNullConditionalOperator;
                        // *** END - Added for C# 6 Null Conditional Operators
                    }
                    scopeManager.InitializeVariableScope(variableName, tempResult, containingMemberDefinition, variableDecl.Name, false, false);
                    return true;
                }
                
                // With an enumerableExpression, the variable takes the collection's item type. If
                // that cannot be found, control skips the parameter path and goes straight to the
                // Object fallback.
                if (enumerableExpression != null) {
                    ITypeMemberDefinition containingMemberDefinition = CreateContainingTypeMemberDefinition(scopeManager, containingAstNode);
                    ResolverScopeManager tempScopeManager = scopeManager.Clone(containingAstNode);

                    ITypeDefinition itemTypeDefinition = GetAstEnumerableItemTypeDefinition(tempScopeManager, containingAstNode, enumerableExpression, allowObjectFallback);
                    if (itemTypeDefinition != null) {
                        scopeManager.InitializeTypeScope(itemTypeDefinition, false);
                        scopeManager.InitializeVariableScope(variableName, true, containingMemberDefinition, variableDecl.Name, false, false);
                        return true;
                    }
                }
                else {
                    // With no type, initializer or enumerable, the type comes from
                    // GetAstParameterTypeDefinitionForInvokedArgument for this declarator,
                    // resolved against the containing member.
                    ITypeReference parameterTypeReference = this.GetAstParameterTypeDefinitionForInvokedArgument(scopeManager, variableDecl);
                    if (parameterTypeReference != null) {
                        ITypeMemberDefinition containingMemberDefinition = CreateContainingTypeMemberDefinition(scopeManager, containingAstNode);
                        ITypeDefinition parameterTypeDefinition = ResolveToTypeDefinition(scopeManager, containingMemberDefinition, parameterTypeReference);
                        if (parameterTypeDefinition != null) {
                            scopeManager.InitializeTypeScope(parameterTypeDefinition, false);
                            scopeManager.InitializeVariableScope(variableName, true, containingMemberDefinition, variableDecl.Name, false, false);
                            return true;
                        }
                    }
                }

                // Fall back to Object
                ITypeMemberDefinition containingMemberDefinition2 = CreateContainingTypeMemberDefinition(scopeManager, containingAstNode);
                // If even the native Object type cannot be set up, the method returns false and
                // the caller keeps searching.
                if (!scopeManager.InitializeNativeTypeScope("Object", true))
                    return false;

                scopeManager.InitializeVariableScope(variableName, true, containingMemberDefinition2, variableDecl.Name, false, false);
                isObjectFallback = true;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Collects the range variables visible to queryOp by walking the earlier operators of its
        /// QueryExpression backwards, nearest first. Each entry pairs a declarator with a flag that
        /// is true for from and join declarators and false for aggregate, group, let and select
        /// projections. The walk ends after a group or select projection has been added, so
        /// operators before it contribute nothing. If the parent is not a QueryExpression, or
        /// queryOp is not in its list, the result is empty.
        /// </summary>
        private static IList<Tuple<RangeVariableDeclarator, bool>> CollectRangeVariables(QueryOperator queryOp) {
            List<Tuple<RangeVariableDeclarator, bool>> result = new List<Tuple<RangeVariableDeclarator, bool>>();
            
            if (queryOp != null) {
                QueryExpression containingQuery = queryOp.Parent as QueryExpression;
                if ((containingQuery != null) && (containingQuery.HasQueryOperators)) {
                    // IndexOf returns -1 when queryOp is missing, so the loop starts at -2 and
                    // never runs. For operators [from, let, where, select] with queryOp at index
                    // 3, indices 2, 1 and 0 are visited. The where operator adds nothing, so the
                    // result holds the let declarators and then the from declarators.
                    for (int i = containingQuery.QueryOperators.IndexOf(queryOp) - 1; i >= 0; i--) {
                        queryOp = containingQuery.QueryOperators[i];
                        if (queryOp != null) {
                            switch (queryOp.Id) {
                                case AstNodeId.AggregateQueryOperator: {
                                    AggregateQueryOperator aggregateClause = queryOp as AggregateQueryOperator;
                                    if ((aggregateClause != null) && (aggregateClause.Projection != null) && (aggregateClause.Projection.HasDeclarators)) {
                                        foreach (RangeVariableDeclarator declarator in aggregateClause.Projection.Declarators)
                                            result.Add(Tuple.Create(declarator, false));
                                    }
                                    break;
                                }
                                case AstNodeId.FromQueryOperator: {
                                    FromQueryOperator fromClause = queryOp as FromQueryOperator;
                                    if ((fromClause != null) && (fromClause.HasDeclarators)) {
                                        foreach (RangeVariableDeclarator declarator in fromClause.Declarators)
                                            result.Add(Tuple.Create(declarator, true));
                                    }
                                    break;
                                }
                                case AstNodeId.GroupQueryOperator: {
                                    GroupQueryOperator groupClause = queryOp as GroupQueryOperator;
                                    if ((groupClause != null) && (groupClause.Projection != null) && (groupClause.Projection.HasDeclarators)) {
                                        foreach (RangeVariableDeclarator declarator in groupClause.Projection.Declarators)
                                            result.Add(Tuple.Create(declarator, false));
                                    }
                                    // The group projection's own declarators are kept, and no
                                    // earlier operator is visited.
                                    return result; // We can break out early at this point
                                }
                                case AstNodeId.JoinQueryOperator: {
                                    // Joins are chained through ChildJoin. Each join contributes
                                    // its projection's declarators when it has any, and otherwise
                                    // its single Declarator.
                                    for (JoinQueryOperator joinClause = queryOp as JoinQueryOperator; joinClause != null; joinClause = joinClause.ChildJoin) {
                                        if ((joinClause.Projection != null) && (joinClause.Projection.HasDeclarators)) {
                                            foreach (RangeVariableDeclarator declarator in joinClause.Projection.Declarators)
                                                result.Add(Tuple.Create(declarator, true));
                                        }
                                        else if (joinClause.Declarator != null)
                                            result.Add(Tuple.Create(joinClause.Declarator, true));
                                    }
                                    break;
                                }
                                case AstNodeId.LetQueryOperator: {
                                    LetQueryOperator letClause = queryOp as LetQueryOperator;
                                    if ((letClause != null) && (letClause.Projection != null) && (letClause.Projection.HasDeclarators)) {
                                        foreach (RangeVariableDeclarator declarator in letClause.Projection.Declarators)
                                            result.Add(Tuple.Create(declarator, false));
                                    }
                                    break;
                                }
                                case AstNodeId.SelectQueryOperator: {
                                    SelectQueryOperator selectClause = queryOp as SelectQueryOperator;
                                    if ((selectClause != null) && (selectClause.Projection != null) && (selectClause.Projection.HasDeclarators)) {
                                        foreach (RangeVariableDeclarator declarator in selectClause.Projection.Declarators)
                                            result.Add(Tuple.Create(declarator, false));
                                    }
                                    return result; // We can break out early at this point
                                }
                            }
                        }
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Builds a public read-only property for an anonymous type.
        /// TryGetImplicitPropertyDefinitionData may rewrite the member name and expression; when it
        /// returns false, no property is made and null is returned. With allowReturnTypeResolution,
        /// the property's type is resolved from the expression, optionally reduced to its element
        /// type.
        /// </summary>
        private PropertyDefinition CreateAnonymousTypePropertyDefinition(ResolverScopeManager scopeManager, AnonymousTypeDefinition anonymousType, string memberName, Expression initializer, bool allowAggregationFunctions, bool allowReturnTypeResolution, bool useItemType) {
            
            Expression expression = initializer;
            if (TryGetImplicitPropertyDefinitionData(allowAggregationFunctions, ref memberName, ref expression)) {
                PropertyDefinition propertyDefinition = new PropertyDefinition();
                propertyDefinition.flags = TypeMemberDefinitionBase.Flags.IsProperty | TypeMemberDefinitionBase.Flags.IsPublic | TypeMemberDefinitionBase.Flags.IsReadOnly;
                propertyDefinition.declaringType = anonymousType;
                propertyDefinition.name = memberName;
                if (allowReturnTypeResolution) {
                    ITypeDefinition returnTypeDefinition = this.ResolveToTypeDefinition(scopeManager, expression);
                    if (useItemType)
                        returnTypeDefinition = GetEnumerableItemTypeDefinition(scopeManager, returnTypeDefinition);
                    propertyDefinition.returnType = returnTypeDefinition;
                }
                // This covers both skipped and failed type resolution, so every property returned
                // has a return type, System.Object at worst.
                if (propertyDefinition.returnType == null)
                    propertyDefinition.returnType = TypeReference.SystemObject;
                
                return propertyDefinition;
            }

            return null;
        }

        /// <summary>
        /// Builds the type that stands for a set of range variables. A null or empty set gives
        /// null. A single declarator gives the resolved type of its Source, or null if it has no
        /// Source. Several declarators give an anonymous type with one property per declarator,
        /// typed from its Source. For example, declarators a and b give an anonymous type with
        /// properties a and b. makeEnumerable wraps the result into an enumerable of it.
        /// </summary>
        private ITypeDefinition CreateTypeDefinitionForRangeVariables(ResolverScopeManager scopeManager, IEnumerable<RangeVariableDeclarator> variableDecls, bool makeEnumerable) {
            if (variableDecls != null) {
                // The sequence is enumerated twice, once by Count and again by FirstOrDefault or
                // the loop, so it must yield the same items each time.
                int variableCount = variableDecls.Count();
                if (variableCount == 1) {
                    RangeVariableDeclarator variableDecl = variableDecls.FirstOrDefault();
                    if ((variableDecl != null) && (variableDecl.Source != null)) {
                        ITypeDefinition typeDefinition = this.ResolveToTypeDefinition(scopeManager, variableDecl.Source);
                        if ((makeEnumerable) && (typeDefinition != null)) {
                            typeDefinition = MakeEnumerable(scopeManager, typeDefinition);
                        }
                        return typeDefinition;
                    }
                }
                else if (variableCount > 1) {
                    // Create an anonymous type that represents all the combined fields
                    AnonymousTypeDefinition anonymousType = new AnonymousTypeDefinition();
                    TypeMemberDefinitionCollection tempMembers = new TypeMemberDefinitionCollection();
                    foreach (RangeVariableDeclarator rangeVariableDecl in variableDecls) {
                        if (rangeVariableDecl != null) {
                            // Aggregation functions are off, return types are resolved, and the
                            // item type is not taken. A declarator for which the helper finds no
                            // property is left out of the type.
                            PropertyDefinition propertyDefinition = this.CreateAnonymousTypePropertyDefinition(scopeManager, anonymousType, (rangeVariableDecl.Name == null ? null : rangeVariableDecl.Name.Text), rangeVariableDecl.Source, false, true, false);
                            if (propertyDefinition != null)
                                tempMembers.Add(propertyDefinition);
                        }
                    }

                    // The member collection is made read-only once it is filled, before it is
                    // attached to the anonymous type.
                    tempMembers.IsReadOnlyCore = true;
                    anonymousType.members = tempMembers;

                    // Without makeEnumerable, the anonymous type itself is returned; otherwise it
                    // is wrapped by MakeEnumerable.
                    if (!makeEnumerable) {
                        ITypeDefinition returnTypeDefinition = anonymousType;
                        return returnTypeDefinition;
                    }

                    return MakeEnumerable(scopeManager, anonymousType);
                }
            }
            return null;
        }

    }
}
