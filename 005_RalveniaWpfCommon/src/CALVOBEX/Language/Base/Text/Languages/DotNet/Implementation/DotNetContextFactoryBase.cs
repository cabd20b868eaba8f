#pragma warning disable RCS1005
#pragma warning disable RCS1172
#pragma warning disable RCS1163
#pragma warning disable RCS1213
#pragma warning disable RCS1085
#pragma warning disable RCS1102
#pragma warning disable RCS1082
#pragma warning disable RCS1158
#pragma warning disable RCS1084
#pragma warning disable IDE0051
using System;
using System.Linq;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

/// <summary>
/// Provides a base class that lets you support creation of <see cref="IDotNetContext"/> objects.
/// </summary>
public abstract class DotNetContextFactoryBase
{
    /// <summary>
    /// Creates an <see cref="IDotNetContext"/>.
    /// </summary>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    /// <returns>An <see cref="IDotNetContext"/>.</returns>
    public IDotNetContext CreateContext(TextSnapshotOffset snapshotOffset)
    {
        // Self is the default kind when the caller does not choose one.
        return this.CreateContext(snapshotOffset, DotNetContextKind.Self);
    }

    /// <summary>
    /// Creates an <see cref="IDotNetContext"/>.
    /// </summary>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    /// <param name="kind">The kind of context to create.</param>
    /// <returns>An <see cref="IDotNetContext"/>.</returns>
    public abstract IDotNetContext CreateContext(
        TextSnapshotOffset snapshotOffset,
        DotNetContextKind kind);

    /// <summary>
    /// Recursively applies a positional delta to all offsets in a tree.
    /// </summary>
    /// <param name="node">The <see cref="IAstNode"/>.</param>
    /// <param name="delta">The number of characters to move the offsets by.</param>
    private static void ApplyAstOffsetDelta(IAstNode node, int delta)
    {
        // Offsets are nullable; only those already set are shifted, and the whole subtree is moved
        // by the same delta.
        if (node != null)
        {
            if (node.StartOffset.HasValue)
                node.StartOffset += delta;
            if (node.EndOffset.HasValue)
                node.EndOffset += delta;
            if (node.HasChildren)
                foreach (IAstNode childNode in node.Children)
                    ApplyAstOffsetDelta(childNode, delta);
        }
    }

    /// <summary>
    /// Gets the containing <see cref="IAstNode"/>.
    /// </summary>
    /// <param name="parseData">The <see cref="IDotNetParseData"/>.</param>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    /// <param name="allowLookBehindIfAtEndOfScope">Whether to allow a lookbehind to deal with situations where the current offset is next to the end of a scope.</param>
    /// <returns>An <see cref="IAstNode"/> that (directly or indirectly) contains the context's node.</returns>
    private IAstNode GetContainingAstNode(
        IDotNetParseData parseData, TextSnapshotOffset snapshotOffset, bool allowLookBehindIfAtEndOfScope)
    {
        if ((parseData != null) && (parseData.Ast != null))
        {
            // The offset is mapped into the parse data's snapshot first, because the AST offsets
            // belong to that snapshot rather than the caret's.
            int offset = this.TranslateToParseDataSnapshot(parseData, snapshotOffset).Offset;

            IAstNode containingAstNode = parseData.Ast.FindDescendantNode(offset);

            // If looking back is allowed and the current offset is the end of an invocation's scope
            if (allowLookBehindIfAtEndOfScope &&
                (containingAstNode != null) &&
                (offset > 0) &&
                (containingAstNode.StartOffset != null) &&
                (containingAstNode.EndOffset != null) &&
                (parseData.Snapshot != null))
            {
                // Walk the characters between the offset in the direction of the node's end offset
                bool closeBaceFound = false;
                // Scans forward from the caret to the node's end; whitespace is skipped, one of )
                // ] , ; counts as a closing symbol, and any other character ends the scan by
                // pushing i past the end.
                for (int i = offset; i <= containingAstNode.EndOffset.Value && i < parseData.Snapshot.Length; i++)
                    // Depending on the character ...
                    switch (parseData.Snapshot[i])
                    {
                        // If found close brace/comination characters ...
                        case ')':   // Close parentheses
                        case ']':   // Close bracket
                        case ',':   // Comma
                        case ';':   // Semi-colon
                            closeBaceFound = true;
                            break;

                        // If a significant (non-whitespace) character in any other category, no close symbol
                        default:
                            if (!char.IsWhiteSpace(parseData.Snapshot[i]))
                            // Break out of the loop
                            { i = containingAstNode.EndOffset.Value + 1; }

                            break;
                    }

                // If the current offset is at the end of an invocation's scope
                if (closeBaceFound)
                {
                    bool openBraceFound = false;
                    // Scans backward from the caret toward the node's start, reading the character
                    // before i; ( [ , ; counts as an opening symbol, and any other non-whitespace
                    // character stops the scan.
                    for (int i = offset; i > containingAstNode.StartOffset.Value; i--)
                        // Depending on the character ...
                        switch (parseData.Snapshot[i - 1])
                        {
                            // If found open brace/combination characters ...
                            case '(':   // Open parentheses
                            case '[':   // Open bracket
                            case ',':   // Comma
                            case ';':   // Semi-colon
                                openBraceFound = true;
                                break;

                            // If a significant (non-whitespace) character in any other category, no open symbol
                            default:
                                if (!char.IsWhiteSpace(parseData.Snapshot[i - 1]))
                                // Break out of the loop
                                { i = containingAstNode.StartOffset.Value - 1; }

                                break;
                        }

                    // If an open symbol was not found ...
                    if (!openBraceFound)
                    {
                        IAstNode newContainingAstNode = parseData.Ast.FindDescendantNode(offset - 1);
                        if (newContainingAstNode != null)
                            return newContainingAstNode;
                    }
                }
            }

            // With no node at the offset, the AST root stands in as the container.
            return containingAstNode ?? parseData.Ast;
        }

        return null;
    }

    /// <summary>
    /// Gets an <see cref="Ast.Implementation.Expression"/> for an implicitly-typed variable declarator that surrounds a snapshot offset.
    /// </summary>
    /// <param name="snapshotOffset">The <see cref="TextSnapshot"/> offset.</param>
    /// <returns>An <see cref="Ast.Implementation.Expression"/> that resides surrounding the snapshot offset if the offset is currently in an implicitly-type variable declarator; otherwise <c>null</c>.</returns>
    internal Ast.Implementation.Expression GetImplicitLocalVariableDeclaratorExpression(TextSnapshotOffset snapshotOffset)
    {
        if (snapshotOffset.Snapshot.Document is ICodeDocument codeDocument)
            if (codeDocument.ParseData is IDotNetParseData parseData)
            {
                IAstNode containingAstNode = this.GetContainingAstNode(parseData, snapshotOffset);
                // Only the first declarator is used; in "var a = 1, b = 2" the context comes from
                // a.
                if ((containingAstNode is Ast.Implementation.LocalVariableDeclaration localVariableDecl) &&
                    localVariableDecl.HasDeclarators)
                {
                    // Get the first declarator
                    Ast.Implementation.VariableDeclarator declarator = localVariableDecl.Declarators
                        .FirstOrDefault();
                    if (declarator != null)
                    {
                        // An explicit type is wrapped in a synthetic cast that spans the type, so
                        // resolving it yields that type instead of evaluating an initializer.
                        if (declarator.Type != null)
                            return new Ast.Implementation.ReturnTypeExpression
                            {
                                ChildExpression = new Ast.Implementation.CastExpression // Artificial cast
                                {
                                    EndOffset = declarator.Type.EndOffset,
                                    Parent = declarator.Type.Parent,
                                    StartOffset = declarator.Type.StartOffset,
                                    Type = declarator.Type
                                },
                                EndOffset = declarator.Type.EndOffset,
                                Parent = declarator.Type.Parent,
                                StartOffset = declarator.Type.StartOffset
                            };
                        else if (declarator.Initializer != null)
                            return new Ast.Implementation.ReturnTypeExpression
                            {
                                ChildExpression = declarator.Initializer,
                                EndOffset = declarator.Initializer.EndOffset,
                                Parent = declarator.Initializer.Parent,
                                StartOffset = declarator.Initializer.StartOffset
                            };
                    }
                }
                else if ((containingAstNode is Ast.Implementation.VariableDeclarator varDeclarator) &&
                    (varDeclarator.Name != null) && !string.IsNullOrEmpty(varDeclarator.Name.Text))
                {
                    // Check whether the variable declarator is part of a foreach statement
                    if (varDeclarator.Parent is Ast.Implementation.VariableDeclarationExpression varDeclExpr)
                        if (varDeclExpr.Parent is Ast.Implementation.ForEachStatement forEachStatement)
                            if (forEachStatement.ChildStatement is Ast.Implementation.BlockStatement forEachBlockStmt)
                                return new Ast.Implementation.ReturnTypeExpression
                                {
                                    ChildExpression = new Ast.Implementation.SimpleName
                                    {
                                        EndOffset = forEachBlockStmt.EndOffset - 1,
                                        Parent = forEachBlockStmt,
                                        StartOffset = forEachBlockStmt.EndOffset - 1,
                                        Text = varDeclarator.Name.Text
                                    },
                                    EndOffset = forEachBlockStmt.EndOffset - 1,
                                    Parent = forEachBlockStmt,
                                    StartOffset = forEachBlockStmt.EndOffset - 1
                                };
                }
            }

        return null;
    }

    /// <summary>
    /// Determines whether the specified expression is in a attribute invocation.
    /// </summary>
    /// <param name="expression">An <see cref="Ast.Implementation.Expression"/>.</param>
    /// <returns>
    /// <c>true</c> if target expression is in a attribute invocation; otherwise, <c>false</c>.
    /// </returns>
    internal static bool IsAttributeInvocation(Ast.Implementation.Expression expression)
    {
        // The node ids are matched as a chain from the expression up through an argument and an
        // argument list to an attribute node; any other shape gives false.
        if (expression?.Id == 10065)
            if (expression.Parent is IAstNode argumentNode)
                if (argumentNode.Id == 10107)
                    if (argumentNode.Parent is IAstNode argumentListNode)
                        if (argumentListNode.Id == 10096)
                        {
                            IAstNode attributeInvocationNode = argumentListNode.Parent;
                            if (attributeInvocationNode != null)
                                if (attributeInvocationNode.Id == 10010)
                                    return true;
                        }

        return false;
    }

    /// <summary>
    /// Sets the target expression of the specified context.
    /// </summary>
    /// <param name="context">The <see cref="DotNetContext"/>.</param>
    /// <param name="expression">An <see cref="Ast.Implementation.Expression"/>.</param>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    internal void SetTargetExpression(DotNetContext context, Ast.Implementation.Expression expression, TextSnapshotOffset snapshotOffset)
    {
        context.TargetExpression = expression;

        TextSnapshotOffset translatedSnapshotOffset = snapshotOffset;

        if (snapshotOffset.Snapshot.Document is ICodeDocument codeDocument)
            if (codeDocument.ParseData is IDotNetParseData parseData)
            {
                // First, link to the containing node if one is found
                context.ContainingAstNode = this.GetContainingAstNode(parseData, snapshotOffset,
                    context.Kind != DotNetContextKind.ContainingInvocation);

                if (expression != null)
                {
                    // Set the expression's parent
                    expression.Parent = context.ContainingAstNode;

                    // Translate the snapshot offset to the parse data's snapshot
                    translatedSnapshotOffset = this.TranslateToParseDataSnapshot(parseData, snapshotOffset);
                }
            }

        if (expression != null)
            context.TargetSnapshotOffset = translatedSnapshotOffset;

        // Offset the AST nodes for the target to the same offset as the snapshot of the context target.
        if (expression != null && translatedSnapshotOffset.Offset != 0)
            ApplyAstOffsetDelta(expression, translatedSnapshotOffset.Offset);
    }

    /// <summary>
    /// Validates that a containing invocation is actually containing the context based on the context's target expression.
    /// </summary>
    /// <param name="context">The <see cref="DotNetContext"/>.</param>
    internal static void ValidateContainingInvocationByAst(DotNetContext context)
    {
        // Assume that the target expression is valid
        bool isValid = true;

        IAstNode node = context.ContainingAstNode;
        while (node != null)
        {
            // Walking upward, the first listed id in the first group stops the walk and keeps the
            // target; the first in the second group stops it and clears the target. Ids in neither
            // group let the walk continue to the parent.
            switch (node.Id)
            {
                case 10000:
                case 10002:
                case 10004:
                case 10005:
                case 10006:
                case 10008:
                case 10009:
                case 10010:
                case 10013:
                case 10014:
                case 10015:
                case 10016:
                case 10017:
                case 10019:
                case 10020:
                case 10025:
                case 10027:
                case 10029:
                case 10031:
                case 10038:
                case 10040:
                case 10044:
                case 10046:
                case 10048:
                case 10054:
                case 10055:
                case 10056:
                case 10058:
                case 10060:
                case 10061:
                case 10062:
                case 10065:
                case 10067:
                case 10069:
                case 10070:
                case 10072:
                case 10076:
                case 10078:
                case 10083:
                case 10084:
                case 10089:
                case 10093:
                case 10097:
                case 10103:
                case 10109:
                case 10114:
                case 10122:
                case 10125:
                case 10126:
                case 10127:
                case 10133:
                case 10135:
                case 10136:
                case 10137:
                case 10138:
                case 10144:
                case 10149:
                case 10150:
                case 10151:
                case 10153:
                    node = null;
                    break;

                case 10001:
                case 10022:
                case 10023:
                case 10028:
                case 10032:
                case 10042:
                case 10043:
                case 10045:
                case 10051:
                case 10052:
                case 10064:
                case 10079:
                case 10082:
                case 10085:
                case 10088:
                case 10094:
                case 10104:
                case 10116:
                    node = null;
                    isValid = false;

                    break;
            }

            // Stopping is done by setting node to null; the null-conditional keeps this step from
            // failing after that.
            node = (IAstNode)node?.Parent;
        }

        // Clear the target expression if it is not valid
        if (!isValid)
            context.TargetExpression = null;
    }

    /// <summary>
    /// Gets the containing <see cref="IAstNode"/>.
    /// </summary>
    /// <param name="parseData">The <see cref="IDotNetParseData"/>.</param>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    /// <returns>An <see cref="IAstNode"/> that (directly or indirectly) contains the context.</returns>
    protected IAstNode GetContainingAstNode(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset)
    {
        return this.GetContainingAstNode(parseData, snapshotOffset, false);
    }

    /// <summary>
    /// Determines whether the specified expression is a qualified name.
    /// </summary>
    /// <param name="expression">An <see cref="Ast.Implementation.Expression"/>.</param>
    /// <returns><c>true</c> if the expression node is a qualified name; otherwise, <c>false</c>.</returns>
    protected bool IsQualifiedName(Ast.Implementation.Expression expression)
    {
        // A member access with no target counts as qualified, so "a.b.c" is accepted as long as
        // every link is a name.
        if (expression is Ast.Implementation.SimpleName)
            return true;
        else if (expression is Ast.Implementation.MemberAccess memberAccessExpression)
        {
            if (memberAccessExpression.TargetExpression == null)
                return true;

            return this.IsQualifiedName(memberAccessExpression.TargetExpression);
        }

        return false;
    }

    /// <summary>
    /// Translates the specified <paramref name="snapshotOffset"/> to the same snapshot of the <paramref name="parseData"/> instance.
    /// </summary>
    /// <param name="parseData">The <see cref="IDotNetParseData"/>.</param>
    /// <param name="snapshotOffset">A <see cref="TextSnapshotOffset"/>.</param>
    /// <returns>A translated <see cref="TextSnapshotOffset"/>.</returns>
    protected virtual TextSnapshotOffset TranslateToParseDataSnapshot(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset)
    {
        // Handle cases where the snapshot offset doesn't match
        TextSnapshotOffset translatedSnapshotOffset = snapshotOffset;
        if (parseData != null)
            if (parseData.Snapshot != null)
                if (translatedSnapshotOffset.Snapshot.Document == parseData.Snapshot.Document)
                    translatedSnapshotOffset = translatedSnapshotOffset.TranslateTo(
                        parseData.Snapshot, TextOffsetTrackingMode.Default);

        return translatedSnapshotOffset;
    }
}
