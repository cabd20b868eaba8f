/*
 * Resolves the type that a .NET language expression node evaluates to, and builds anonymous type
 * definitions for group query operators, as part of a partial resolver class. ResolveAstExpression
 * dispatches on the node's numeric Id to a per-kind handler. The handlers here either call
 * ResolveAstExpression again on a chosen child node or set the shared ResolverScopeManager's type
 * scope directly. The bool result reports whether a scope was produced. Binary operator resolution
 * works on a cloned scope manager while searching for an overloaded operator, and copies the
 * results back only when the search succeeds. The group query builder adds the other projection
 * properties first, then the "Group" property typed from range variables, then the key properties.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
  using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
  using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
  using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
  using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

  /// <summary>
  /// Represents a base class for an <see cref="IResolver"/> object.
  /// </summary>
  internal abstract partial class ResolverBase : IResolver
  {
    /// <summary>
    /// Creates an empty anonymous type and fills it through the overload below. Returns null when
    /// no property was added, for example when the operator has no projection declarators, so
    /// callers never receive a member-less anonymous type.
    /// </summary>
    private ITypeDefinition CreateTypeDefinitionForQueryExpressionGroup(ResolverScopeManager scopeManager, GroupQueryOperator groupQueryOp)
    {
      var anonymousType = new AnonymousTypeDefinition();
      var anonymousTypeMemberDefs = new TypeMemberDefinitionCollection();
      // The collection is attached as the type's members before filling, so whatever the overload
      // adds becomes the type's member list.
      anonymousType.members = anonymousTypeMemberDefs;

      this.CreateTypeDefinitionForQueryExpressionGroup(scopeManager, groupQueryOp, anonymousType, anonymousTypeMemberDefs);
      if (anonymousTypeMemberDefs.Count > 0)
        return anonymousType;
      else
        return null;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null type or collection. A null operator or a projection
    /// without declarators adds nothing and leaves the collection writable.
    /// </summary>
    private void CreateTypeDefinitionForQueryExpressionGroup(ResolverScopeManager scopeManager, GroupQueryOperator groupQueryOp, AnonymousTypeDefinition anonymousType, TypeMemberDefinitionCollection anonymousTypeMemberDefs)
    {
      // Validate
      if (anonymousType == null)
        throw new ArgumentNullException("anonymousType");
      else if (anonymousTypeMemberDefs == null)
        throw new ArgumentNullException("anonymousTypeMemberDefs");

      // Add the declarations
      if ((groupQueryOp != null) && (groupQueryOp.Projection != null) && (groupQueryOp.Projection.HasDeclarators))
      {
        // A "Group" declarator is held back here rather than added in the loop. If several
        // declarators match, each one overwrites the last, so only the final match becomes a
        // property.
        RangeVariableDeclarator groupDeclarator = null;
        foreach (RangeVariableDeclarator declarator in groupQueryOp.Projection.Declarators)
        {
          if (declarator != null)
          {
            // Only a bare simple name counts as the group reference. A member access or other
            // expression named Group goes through the normal property path.
            if ((declarator.Source is Ast.Implementation.SimpleName) && (AreStringsEqual(((Ast.Implementation.SimpleName)declarator.Source).Text, "Group")))
              groupDeclarator = declarator;
            else
            {
              // A null declarator name is passed through as null. The flag arguments here differ
              // from the Group call (second flag false) and the key calls (first flag false).
              var propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousType, ((declarator.Name != null) ? declarator.Name.Text : null), declarator.Source, true, true, false);
              if (propertyDef != null)
                anonymousTypeMemberDefs.Add(propertyDef);
            }
          }
        }

        // Add the "Group" declarator last
        if (groupDeclarator != null)
        {
          // The Group property is appended after all other projection properties. Member order is
          // therefore projections, then Group, then keys.
          PropertyDefinition propertyDef = CreateAnonymousTypePropertyDefinition(scopeManager, anonymousType, ((groupDeclarator.Name != null) ? groupDeclarator.Name.Text : null), groupDeclarator.Source, true, false, false);
          if (propertyDef != null)
          {
            // Add property
            anonymousTypeMemberDefs.Add(propertyDef);

            // Add collection type
            if ((groupQueryOp.Source != null) && (groupQueryOp.Source.HasDeclarators))
            {
              // When the group source lists declarators, all of them together form a single type
              // definition that becomes the Group property's return type. If that call returns
              // null, the return type is left as the helper set it.
              var collectionTypeDef = this.CreateTypeDefinitionForRangeVariables(scopeManager, groupQueryOp.Source.Declarators, true);
              if (collectionTypeDef != null)
                propertyDef.returnType = collectionTypeDef;
            }
            else
            {
              // Otherwise range variables are gathered from the operator itself. Each tuple pairs
              // a declarator with a flag. The loop overwrites returnType on each success, so the
              // last range that resolves wins. For example, with two ranges that both resolve, the
              // second one's type is kept.
              var rangeVariables = CollectRangeVariables(groupQueryOp);
              if ((rangeVariables != null) && (rangeVariables.Count > 0))
              {
                foreach (var range in rangeVariables)
                {
                  var collectionTypeDef = this.CreateTypeDefinitionForRangeVariables(scopeManager, new[] { range.Item1 }, true);
                  if (collectionTypeDef != null)
                  {
                    // When the tuple flag is set, the range's type is replaced by its enumerable
                    // item type. A null item type skips the assignment and keeps any earlier
                    // return type.
                    if (range.Item2)
                      collectionTypeDef = this.GetEnumerableItemTypeDefinition(scopeManager, collectionTypeDef);
                    if (collectionTypeDef != null)
                      propertyDef.returnType = collectionTypeDef;
                  }
                }
              }
            }
          }
        }

        // Key declarators are added last and go through the same null-name handling as the
        // projection properties.
        if ((groupQueryOp.Key != null) && (groupQueryOp.Key.HasDeclarators))
        {
          foreach (RangeVariableDeclarator declarator in groupQueryOp.Key.Declarators)
          {
            if (declarator != null)
            {
              var propertyDef = this.CreateAnonymousTypePropertyDefinition(scopeManager, anonymousType, ((declarator.Name != null) ? declarator.Name.Text : null), declarator.Source, false, true, false);
              if (propertyDef != null)
                anonymousTypeMemberDefs.Add(propertyDef);
            }
          }
        }

        // Marks the members read-only after every Add has run. This happens only on the path where
        // the projection had declarators.
        anonymousTypeMemberDefs.IsReadOnlyCore = true;
      }
    }

    /// <summary>
    /// Finds the member that the builder above created for the Group declarator. This search stops
    /// at the first "Group" match, whereas the builder keeps the last one. Returns null when the
    /// type, operator or projection is missing or nothing matches.
    /// </summary>
    private ITypeMemberDefinition FindQueryExpressionGroupResultProperty(ITypeDefinition typeDef, GroupQueryOperator groupQueryOp)
    {
      if ((typeDef != null) && (groupQueryOp != null) && (groupQueryOp.Projection != null) && (groupQueryOp.Projection.HasDeclarators))
      {
        RangeVariableDeclarator groupDeclarator = null;
        foreach (RangeVariableDeclarator declarator in groupQueryOp.Projection.Declarators)
        {
          if (declarator != null)
          {
            if ((declarator.Source is Ast.Implementation.SimpleName) && (AreStringsEqual(((Ast.Implementation.SimpleName)declarator.Source).Text, "Group")))
            {
              groupDeclarator = declarator;
              break;
            }
          }
        }

        if (groupDeclarator != null)
        {
          var memberName = ((groupDeclarator.Name != null) ? groupDeclarator.Name.Text : null);
          var memberExpression = groupDeclarator.Source;
          // TryGetImplicitPropertyDefinitionData may rewrite the name and expression by ref, so
          // the lookup uses the derived name. The name comparison is ordinal string equality.
          if (TryGetImplicitPropertyDefinitionData(true, ref memberName, ref memberExpression))
          {
            return typeDef.Members.FirstOrDefault(m =>
              ((m.Name == memberName))
            );
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Climbs parent links while the node is an Expression and returns the first node that is not.
    /// For a binary expression inside a parenthesized expression, both are skipped and their
    /// non-expression parent is returned. Returns null if the chain runs out first.
    /// </summary>
    private static ActiproSoftware.Text.Parsing.IAstNode GetNonAstExpressionAncestor(Expression expression)
    {
      var node = (ActiproSoftware.Text.Parsing.IAstNode)expression;
      while (node != null)
      {
        if (!(node is Expression))
          break;
        node = node.Parent;
      }
      return node;
    }

    /// <summary>
    /// Address-of yields the type of its operand unchanged. A missing operand returns false.
    /// </summary>
    private bool ResolveAstAddressOfExpression(ResolverScopeManager scopeManager, AddressOfExpression expression)
    {
      if (expression != null)
      {
        var childExpression = expression.ChildExpression;
        if (childExpression != null)
          return this.ResolveAstExpression(scopeManager, childExpression);
      }

      return false;
    }

    /// <summary>
    /// Sets the scope to the anonymous function definition built from the node. Returns true for
    /// any non-null expression, without resolving the body.
    /// </summary>
    private bool ResolveAstAnonymousMethodExpression(ResolverScopeManager scopeManager, AnonymousMethodExpression expression)
    {
      if (expression != null)
      {
        // Initialize scope
        scopeManager.InitializeTypeScope(expression.ToAnonymousFunctionDefinition());

        return true;
      }

      return false;
    }

    /// <summary>
    /// Only the left side is resolved, so an assignment takes the target's type. The right
    /// expression is never examined.
    /// </summary>
    private bool ResolveAstAssignmentExpression(ResolverScopeManager scopeManager, AssignmentExpression expression)
    {
      if (expression != null)
      {
        var leftExpression = expression.LeftExpression;
        if (leftExpression != null)
          return this.ResolveAstExpression(scopeManager, leftExpression);
      }

      return false;
    }

    /// <summary>
    /// Both steps must succeed: the operand must resolve and the scope manager must unwrap its
    /// async result type. Otherwise the result is false.
    /// </summary>
    private bool ResolveAstAwaitExpression(ResolverScopeManager scopeManager, AwaitExpression expression)
    {
      if (expression != null)
      {
        var childExpression = expression.ChildExpression;
        if ((childExpression != null) && (this.ResolveAstExpression(scopeManager, childExpression) && scopeManager.UnwrapAsyncResult()))
          return true;
      }

      return false;
    }

    private bool ResolveAstBinaryOperatorExpression(ResolverScopeManager scopeManager, BinaryOperatorExpression expression)
    {
      if (expression != null)
      {
        switch (expression.Operator)
        {
          case OperatorKind.Addition:
          case OperatorKind.Subtraction:
          case OperatorKind.Multiplication:
          case OperatorKind.Division:
          case OperatorKind.Modulus:
          case OperatorKind.BitwiseAnd:
          case OperatorKind.BitwiseOr:
          case OperatorKind.ExclusiveOr:
          case OperatorKind.LeftShift:
          case OperatorKind.RightShift:
          case OperatorKind.Exponentiation:
            // Both operand types are resolved first. The fixed order of the checks below decides
            // the result. String wins only for addition; after that come Double, Single, Decimal,
            // Int64, UInt64, Int32, UInt32, Int16, UInt16, SByte and Byte. For example, Int32 with
            // Double gives Double, and Int32 with Int64 gives Int64.
            if (expression.LeftExpression != null)
            {
              var leftTypeDef = this.ResolveToTypeDefinition(scopeManager, expression.LeftExpression);
              if (leftTypeDef != null)
              {
                if (expression.RightExpression != null)
                {
                  var rightTypeDef = this.ResolveToTypeDefinition(scopeManager, expression.RightExpression);
                  if (rightTypeDef != null)
                  {
                    var leftName = leftTypeDef.FullName;
                    var rightName = rightTypeDef.FullName;

                    // String matches only for addition. String times Int32 skips this check and
                    // then matches the Int32 check, giving Int32.
                    if ((expression.Operator == OperatorKind.Addition) && ((leftName == "System.String") || (rightName == "System.String")))
                      return scopeManager.InitializeNativeTypeScope("String", true);
                    if ((leftName == "System.Double") || (rightName == "System.Double"))
                      return scopeManager.InitializeNativeTypeScope("Double", true);
                    if ((leftName == "System.Single") || (rightName == "System.Single"))
                      return scopeManager.InitializeNativeTypeScope("Single", true);
                    if ((leftName == "System.Decimal") || (rightName == "System.Decimal"))
                      return scopeManager.InitializeNativeTypeScope("Decimal", true);
                    if ((leftName == "System.Int64") || (rightName == "System.Int64"))
                      return scopeManager.InitializeNativeTypeScope("Int64", true);
                    if ((leftName == "System.UInt64") || (rightName == "System.UInt64"))
                      return scopeManager.InitializeNativeTypeScope("UInt64", true);
                    if ((leftName == "System.Int32") || (rightName == "System.Int32"))
                      return scopeManager.InitializeNativeTypeScope("Int32", true);
                    if ((leftName == "System.UInt32") || (rightName == "System.UInt32"))
                      return scopeManager.InitializeNativeTypeScope("UInt32", true);
                    if ((leftName == "System.Int16") || (rightName == "System.Int16"))
                      return scopeManager.InitializeNativeTypeScope("Int16", true);
                    if ((leftName == "System.UInt16") || (rightName == "System.UInt16"))
                      return scopeManager.InitializeNativeTypeScope("UInt16", true);
                    if ((leftName == "System.SByte") || (rightName == "System.SByte"))
                      return scopeManager.InitializeNativeTypeScope("SByte", true);
                    if ((leftName == "System.Byte") || (rightName == "System.Byte"))
                      return scopeManager.InitializeNativeTypeScope("Byte", true);
                  }

                  // This runs when neither operand is one of the listed primitives, or the right
                  // operand did not resolve. A clone scoped to the left operand's type searches
                  // operator members named after the operator. Only the left type is searched, and
                  // the original scope stays untouched if the search fails.
                  var newScopeManager = scopeManager.Clone(expression);
                  newScopeManager.InitializeTypeScope(leftTypeDef);
                  if (newScopeManager.FindTypeMember(
                    new Reflection.Implementation.SimpleName(expression.Operator.GetOverloadedOperatorMethodName()),
                    false,
                    m => ((m.Kind == TypeMemberDefinitionKind.Operator))))
                  {
                    scopeManager.CopyResultsFrom(newScopeManager);

                    // A synthetic two-argument invocation with the expression's offsets and parent
                    // lets overload sorting rank the found operators as an ordinary call on the
                    // two operands.
                    var invocationExpression = new InvocationExpression()
                    {
                      Arguments =
                      {
                        new Argument(expression.LeftExpression),
                        new Argument(expression.RightExpression),
                      },
                      EndOffset = expression.EndOffset,
                      Parent = expression.Parent,
                      StartOffset = expression.StartOffset,
                    };

                    Func<IEnumerable<ITypeMemberDefinition>, IList<ITypeMemberDefinition>> sortMemberDefsCallback = memberDefs =>
                    {
                      return this.SortMemberOverloads(scopeManager, memberDefs, invocationExpression.Arguments);
                    };

                    return scopeManager.FindTypeMemberInvocation(sortMemberDefsCallback);
                  }
                }

                // This is the fallback when no overloaded operator is found or the right operand
                // is missing: the expression takes the left operand's type.
                scopeManager.InitializeTypeScope(leftTypeDef);
                return true;
              }
            }
            // Reaching this break means the left operand was missing or unresolved, so the method
            // returns false.
            break;
          // Comparison, logical, reference and pattern-match operators give Boolean without
          // resolving either operand.
          case OperatorKind.LessThan:
          case OperatorKind.GreaterThan:
          case OperatorKind.ValueEquality:
          case OperatorKind.ValueInequality:
          case OperatorKind.LessThanOrEqual:
          case OperatorKind.GreaterThanOrEqual:
          case OperatorKind.ConditionalOr:
          case OperatorKind.ConditionalAnd:
          case OperatorKind.ReferenceEquality:
          case OperatorKind.ReferenceInequality:
          case OperatorKind.WildcardPatternMatch:
            return scopeManager.InitializeNativeTypeScope("Boolean", true);
          // Integer division always gives Int32, whatever the operand types. For example, Int64 \
          // Int64 still resolves to Int32.
          case OperatorKind.IntegerDivision:
            return scopeManager.InitializeNativeTypeScope("Int32", true);
          // Null coalescing takes the left operand's type, and the right operand is ignored. A
          // missing left operand falls through to false.
          case OperatorKind.NullCoalescing:
            if (expression.LeftExpression != null)
              return this.ResolveAstExpression(scopeManager, expression.LeftExpression);
            break;
          case OperatorKind.StringConcatenation:
            return scopeManager.InitializeNativeTypeScope("String", true);
          // The range operator resolves the name System.Range. If that type cannot be resolved,
          // the result falls back to Int32.
          case OperatorKind.Range:
            var qualifiedName = new Reflection.Implementation.QualifiedName(null, true, new[]
            {
              new Reflection.Implementation.SimpleName("System"),
              new Reflection.Implementation.SimpleName("Range"),
            });
            if (this.ResolveQualifiedName(scopeManager, qualifiedName))
            {
              // ResolveQualifiedName scopes to the type itself, but the expression's value is an
              // instance of that type, so the instance flag is set.
              scopeManager.SetTypeScopeIsInstance(true);
              return true;
            }
            else
              return scopeManager.InitializeNativeTypeScope("Int32", true);
        }
      }

      return false;
    }

    private bool ResolveAstCastExpression(ResolverScopeManager scopeManager, CastExpression expression)
    {
      if (expression != null)
      {
        var type = expression.Type;
        if ((type != null) && (this.ResolveQualifiedName(scopeManager, type)))
        {
          // As with the range operator, the cast target type is a type name, so the scope is
          // switched to an instance of it. The operand itself is not resolved.
          scopeManager.SetTypeScopeIsInstance(true);
          return true;
        }
      }

      return false;
    }

    private bool ResolveAstCheckedExpression(ResolverScopeManager scopeManager, CheckedExpression expression)
    {
      if (expression != null)
      {
        var childExpression = expression.ChildExpression;
        if (childExpression != null)
          return this.ResolveAstExpression(scopeManager, childExpression);
      }

      return false;
    }

    private bool ResolveAstConditionalExpression(ResolverScopeManager scopeManager, ConditionalExpression expression)
    {
      if (expression != null)
      {
        // Only the true branch is resolved. The false branch's type never affects the result.
        var trueExpression = expression.TrueExpression;
        if (trueExpression != null)
          return this.ResolveAstExpression(scopeManager, trueExpression);
      }

      return false;
    }

    private bool ResolveAstDefaultValueExpression(ResolverScopeManager scopeManager, DefaultValueExpression expression)
    {
      if (expression != null)
      {
        var type = expression.Type;
        // default(T) resolves to T's name. Unlike the cast handler, this one does not set the
        // instance flag.
        if (type != null)
          return this.ResolveQualifiedName(scopeManager, type);
      }

      return false;
    }

    private bool ResolveAstExpression(ResolverScopeManager scopeManager, Expression expression)
    {
      if ((scopeManager != null) && (expression != null))
      {
        // Dispatch is keyed by node Id, and any Id not listed returns false. Each case uses an
        // as-cast, so a node whose runtime type does not match passes null. The handlers shown
        // here then return false.
        switch (expression.Id)
        {
          case 10002:
            return this.ResolveAstAddressOfExpression(scopeManager, expression as AddressOfExpression);
          case 10004:
            return this.ResolveAstAnonymousMethodExpression(scopeManager, expression as AnonymousMethodExpression);
          case 10009:
            return this.ResolveAstAssignmentExpression(scopeManager, expression as AssignmentExpression);
          case 10013:
            return this.ResolveAstAwaitExpression(scopeManager, expression as AwaitExpression);
          case 10014:
            return this.ResolveAstBinaryOperatorExpression(scopeManager, expression as BinaryOperatorExpression);
          case 10017:
            return this.ResolveAstCastExpression(scopeManager, expression as CastExpression);
          case 10019:
            return this.ResolveAstCheckedExpression(scopeManager, expression as CheckedExpression);
          case 10025:
            return this.ResolveAstConditionalExpression(scopeManager, expression as ConditionalExpression);
          case 10031:
            return this.ResolveAstDefaultValueExpression(scopeManager, expression as DefaultValueExpression);
          case 10062:
            return this.ResolveAstInstanceExpression(scopeManager, expression as InstanceExpression);
          case 10065:
            return this.ResolveAstInvocationExpression(scopeManager, expression as InvocationExpression);
          case 10067:
            // These handlers receive only the scope manager because their result does not depend
            // on the node's contents.
            return this.ResolveAstIsTypeOfExpression(scopeManager);
          case 10070:
            return this.ResolveAstLambdaExpression(scopeManager, expression as LambdaExpression);
          case 10072:
            return this.ResolveAstLiteralExpression(scopeManager, expression as LiteralExpression);
          case 10077:
            return this.ResolveAstMemberAccess(scopeManager, expression as MemberAccess);
          case 10080:
            return this.ResolveAstNameOfExpression(scopeManager);
          case 10083:
            return this.ResolveAstObjectCreationExpression(scopeManager, expression as ObjectCreationExpression);
          case 10089:
            return this.ResolveAstParenthesizedExpression(scopeManager, expression as ParenthesizedExpression);
          case 10097:
            return this.ResolveAstQueryExpression(scopeManager, expression as QueryExpression);
          case 10105:
            return this.ResolveAstReturnTypeExpression(scopeManager, expression as ReturnTypeExpression);
          case 10107:
            return this.ResolveSimpleName(scopeManager, expression as ISimpleName);
          case 10109:
            return this.ResolveAstSizeOfExpression(scopeManager);
          case 10118:
            return this.ResolveAstSwitchExpression(scopeManager, expression as SwitchExpression);
          case 10126:
            return this.ResolveAstTryCastExpression(scopeManager, expression as TryCastExpression);
          case 10129:
            return this.ResolveAstTupleLiteralDeclaration(scopeManager, expression as TupleLiteralDeclaration);
          case 10133:
            return this.ResolveAstTypeOfExpression(scopeManager);
          case 10135:
            return this.ResolveAstUnaryOperatorExpression(scopeManager, expression as UnaryOperatorExpression);
          case 10136:
            return this.ResolveAstUncheckedExpression(scopeManager, expression as UncheckedExpression);
          case 10151:
            return this.ResolveAstWithTargetExpression(scopeManager, expression as WithTargetExpression);
        }
      }

      return false;
    }

    /// <summary>
    /// Inside a static member there is no instance, so this and base resolve to nothing. A base
    /// reference resolves the containing declaration's base type; otherwise the containing
    /// declaration itself is used. The scope manager is not null-checked here; the dispatcher
    /// checks it before calling.
    /// </summary>
    private bool ResolveAstInstanceExpression(ResolverScopeManager scopeManager, InstanceExpression expression)
    {
      if (scopeManager.Context.IsInStaticTypeMember)
        return false;

      if ((expression != null) && (expression.IsBaseReference))
        return this.ResolveBaseTypeDeclaration(scopeManager, scopeManager.Context.ContainingAstTypeDeclaration);

      return this.ResolveTypeDeclaration(scopeManager, scopeManager.Context.ContainingAstTypeDeclaration, true);
    }
  }
}
