// The node id constants are reached under several names in the language files; all of them
// name the one table in DotNetAstNodeId.
global using AstNodeId = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using AstNodeID = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using AstNodeIds = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using DotNetAstNodeIds = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using AstIdConstants = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using DotNetAstNodeType = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
global using DotNetAstNodeKeys = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.DotNetAstNodeId;
