using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ActiproSoftware.Text.Lexing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>
	/// Provides the token ids of the Visual Basic lexer. Ids 11000-11062 are punctuation, comments, literals,
	/// directives and documentation tokens; 11063-11216 are the reserved keywords in alphabetical order
	/// (case ignored); 11230-11253 are the symbolic operators.
	/// </summary>
	public class VBTokenId : ITokenIdProvider
	{
		public const int Whitespace = 11000;
		public const int LineTerminator = 11001;
		public const int LineContinuation = 11002;
		public const int OpenParenthesis = 11003;
		public const int CloseParenthesis = 11004;
		public const int OpenCurlyBrace = 11005;
		public const int CloseCurlyBrace = 11006;
		public const int XmlEmbeddedExpressionStartDelimiter = 11007;
		public const int XmlEmbeddedExpressionEndDelimiter = 11008;
		public const int Comma = 11009;
		public const int Dot = 11010;
		public const int Colon = 11011;
		public const int ColonAssign = 11012;
		public const int Exclamation = 11013;
		public const int QuestionMark = 11014;
		public const int DotAt = 11015;
		public const int TripleDot = 11016;
		public const int SingleLineComment = 11017;
		public const int Remark = 11018;
		public const int RemarkXmlStatement = 11019;
		public const int RemarkExtendedXmlStatement = 11020;
		public const int FunctionMidDollar = 11021;
		public const int Date = 11022;
		public const int NumberBinary = 11023;
		public const int NumberDecimal = 11024;
		public const int NumberFloatingPointDouble = 11025;
		public const int NumberHex = 11026;
		public const int NumberOctal = 11027;
		public const int StringDoubleQuoted = 11028;
		public const int InterpolatedStringDoubleQuoted = 11029;
		public const int StringCharacter = 11030;
		public const int XmlLiteral = 11031;
		public const int XmlAttribute = 11032;
		public const int Identifier = 11033;
		public const int BlockCommentStart = 11034;
		public const int CommentStartDelimiter = 11035;
		public const int CommentText = 11036;
		public const int LineTerminatorMarker = 11037;
		public const int LineTerminatorStatement = 11038;
		public const int PreprocessorDirective = 11039;
		public const int ConstDirective = 11040;
		public const int DisableWarningDirective = 11041;
		public const int ElseDirective = 11042;
		public const int ElseIfDirective = 11043;
		public const int EnableWarningDirective = 11044;
		public const int EndExternalSourceDirective = 11045;
		public const int EndIfDirective = 11046;
		public const int EndRegionDirective = 11047;
		public const int ExternalChecksumDirective = 11048;
		public const int ExternalSourceDirective = 11049;
		public const int IfDirective = 11050;
		public const int ReferenceDirective = 11051;
		public const int RegionDirective = 11052;
		public const int KeyPreprocessorConstKeyword = 11053;
		public const int KeyPreprocessorDisableWarningKeyword = 11054;
		public const int KeyPreprocessorElseIfKeyword = 11055;
		public const int KeyPreprocessorElseKeyword = 11056;
		public const int KeyPreprocessorEnableWarningKeyword = 11057;
		public const int KeyPreprocessorEndExternalSourceKeyword = 11058;
		public const int KeyPreprocessorEndIfKeyword = 11059;
		public const int KeyPreprocessorEndRegionKeyword = 11060;
		public const int KeyPreprocessorExternalChecksumKeyword = 11061;
		public const int XmlDocCommentTag = 11062;
		/// <summary>
		/// These documentation and preprocessor ids sit after the operators, at 11254-11260,
		/// outside the keyword and operator ranges that the Is* checks test.
		/// </summary>
		public const int XmlDocCommentText = 11254;
		public const int XmlDocumentationCommentContent = 11255;
		public const int XmlDocumentationCommentEndDelimiter = 11256;
		public const int XmlDocumentationCommentStartDelimiter = 11257;
		public const int KeyPreprocessorExternalSourceKeyword = 11258;
		public const int KeyPreprocessorIfKeyword = 11259;
		public const int KeyPreprocessorRegionKeyword = 11260;
		public const int Ampersand = 11230;
		public const int AmpersandAssign = 11231;
		public const int Divide = 11232;
		public const int DivideAssign = 11233;
		public const int DivideInteger = 11234;
		public const int DivideIntegerAssign = 11235;
		public const int Equality = 11236;
		public const int GreaterThan = 11237;
		public const int GreaterThanOrEqual = 11238;
		public const int Inequality = 11239;
		public const int LeftShift = 11240;
		public const int LeftShiftAssign = 11241;
		public const int LessThan = 11242;
		public const int LessThanOrEqual = 11243;
		public const int Minus = 11244;
		public const int MinusAssign = 11245;
		public const int Multiply = 11246;
		public const int MultiplyAssign = 11247;
		public const int Plus = 11248;
		public const int PlusAssign = 11249;
		public const int Power = 11250;
		public const int PowerAssign = 11251;
		public const int RightShift = 11252;
		public const int RightShiftAssign = 11253;

		/// <summary>Other names under which the lexer and formatter refer to the tokens above.</summary>
		public const int LeftParenthesis = OpenParenthesis, RightParenthesis = CloseParenthesis, LeftCurlyBrace = OpenCurlyBrace, RightCurlyBrace = CloseCurlyBrace;
		/// <summary>Whitespace inside a directive or documentation comment.</summary>
		public const int Default = Whitespace;
		/// <summary>The first and last reserved keyword ids; only keywords in this range may precede an XML literal.</summary>
		public const int FirstKeyword = 11063, LastKeyword = 11216;

		/// <summary>
		/// Each keyword id is FirstKeyword plus its index in keywords: As is 11063 + 5 = 11068, and
		/// While is 11063 + 148 = 11211.
		/// </summary>
		public const int As = 11068;	// As
		public const int IntCase = 11074;	// Case
		public const int IntCatch = 11075;	// Catch
		public const int IntClass = 11084;	// Class
		public const int IntDo = 11104;	// Do
		public const int IntElse = 11107;	// Else
		public const int IntElseIf = 11108;	// ElseIf
		public const int IntEnd = 11109;	// End
		public const int IntExit = 11115;	// Exit
		public const int IntFinally = 11117;	// Finally
		public const int IntFor = 11118;	// For
		public const int IntFunction = 11120;	// Function
		public const int IntGet = 11121;	// Get
		public const int IntIf = 11128;	// If
		public const int IntLoop = 11141;	// Loop
		public const int IntModule = 11144;	// Module
		public const int IntNext = 11153;	// Next
		public const int IntProperty = 11172;	// Property
		public const int IntSelect = 11183;	// Select
		public const int IntSet = 11184;	// Set
		public const int IntSub = 11194;	// Sub
		public const int IntTry = 11200;	// Try
		public const int IntWhile = 11211;	// While
		public const int IntWith = 11213;	// With

		/// <summary>
		/// Must hold LastKeyword - FirstKeyword + 1 = 154 entries in id order, since GetDescription
		/// indexes it by id - FirstKeyword. Inserting a keyword shifts every later id.
		/// </summary>
		private static readonly string[] keywords = {
			"AddHandler", "AddressOf", "Alias", "And", "AndAlso", "As", "Boolean", "ByRef", "Byte", "ByVal", "Call", "Case",
			"Catch", "CBool", "CByte", "CChar", "CDate", "CDbl", "CDec", "Char", "CInt", "Class", "CLng", "CObj",
			"Const", "Continue", "CSByte", "CShort", "CSng", "CStr", "CType", "CUInt", "CULng", "CUShort", "Date", "Decimal",
			"Declare", "Default", "Delegate", "Dim", "DirectCast", "Do", "Double", "Each", "Else", "ElseIf", "End", "EndIf",
			"Enum", "Erase", "Error", "Event", "Exit", "False", "Finally", "For", "Friend", "Function", "Get", "GetType",
			"GetXmlNamespace", "Global", "GoSub", "GoTo", "Handles", "If", "Implements", "Imports", "In", "Inherits", "Integer", "Interface",
			"Is", "IsNot", "Let", "Lib", "Like", "Long", "Loop", "Me", "Mod", "Module", "MustInherit", "MustOverride",
			"MyBase", "MyClass", "NameOf", "Namespace", "Narrowing", "New", "Next", "Not", "Nothing", "NotInheritable", "NotOverridable", "Object",
			"Of", "On", "Operator", "Option", "Optional", "Or", "OrElse", "Overloads", "Overridable", "Overrides", "ParamArray", "Partial",
			"Private", "Property", "Protected", "Public", "RaiseEvent", "ReadOnly", "ReDim", "REM", "RemoveHandler", "Resume", "Return", "SByte",
			"Select", "Set", "Shadows", "Shared", "Short", "Single", "Static", "Step", "Stop", "String", "Structure", "Sub",
			"SyncLock", "Then", "Throw", "To", "True", "Try", "TryCast", "TypeOf", "UInteger", "ULong", "Until", "UShort",
			"Using", "Variant", "Wend", "When", "While", "Widening", "With", "WithEvents", "WriteOnly", "Xor",
		};

		/// <summary>
		/// Built from every public constant. Aliases such as LeftParenthesis share a value, so
		/// grouping keeps one name per id and ToDictionary sees no duplicate key.
		/// </summary>
		private static readonly Dictionary<int, string> names = typeof(VBTokenId).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Where(f => f.IsLiteral).GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);

		public int MinId => Whitespace;
		/// <summary>
		/// The highest id is KeyPreprocessorRegionKeyword. No constant has an id in 11217-11229, so
		/// GetDescription returns null there even though those ids lie between MinId and MaxId.
		/// </summary>
		public int MaxId => 11260;

		/// <summary>Returns the keyword text for a keyword id, otherwise the name of the token id; <c>null</c> for an unknown id.</summary>
		public string GetDescription(int id) => IsKeywordClassificationType(id) ? keywords[id - FirstKeyword] : (names.TryGetValue(id, out string name) ? name : null);

		/// <summary>
		/// Covers all 154 reserved keywords, not just those with named constants.
		/// </summary>
		public static bool IsKeywordClassificationType(int id) => (id >= FirstKeyword) && (id <= LastKeyword);
		public static bool IsIdentifierClassificationType(int id) => id == Identifier;
		/// <summary>
		/// Comment ids are scattered, so each one is listed.
		/// </summary>
		public static bool IsCommentClassificationType(int id) => (id == SingleLineComment) || (id == Remark) || (id == RemarkXmlStatement) || (id == RemarkExtendedXmlStatement)
			|| (id == BlockCommentStart) || (id == CommentStartDelimiter) || (id == CommentText);
		/// <summary>
		/// Date literals are classified as strings.
		/// </summary>
		public static bool IsStringClassificationType(int id) => (id == StringDoubleQuoted) || (id == InterpolatedStringDoubleQuoted) || (id == StringCharacter) || (id == Date);
		/// <summary>
		/// Relies on the five number literal ids, 11023-11027, staying contiguous.
		/// </summary>
		public static bool IsNumberClassificationType(int id) => (id >= NumberBinary) && (id <= NumberOctal);
		/// <summary>
		/// Relies on the operator ids, 11230-11253, staying contiguous.
		/// </summary>
		public static bool IsOperatorClassificationType(int id) => (id >= Ampersand) && (id <= RightShiftAssign);
		/// <summary>
		/// Three ranges: directives 11039-11052, preprocessor keywords 11053-11061 and the later
		/// 11258-11260. &amp;&amp; binds tighter than ||, so each pair forms one range.
		/// </summary>
		public static bool IsPreprocessorKeywordClassificationType(int id) => (id >= PreprocessorDirective) && (id <= RegionDirective) || (id >= KeyPreprocessorConstKeyword) && (id <= KeyPreprocessorExternalChecksumKeyword)
			|| (id >= KeyPreprocessorExternalSourceKeyword) && (id <= KeyPreprocessorRegionKeyword);
		public static bool IsVBXmlLiteralClassificationType(int id) => (id == XmlLiteral) || (id == XmlAttribute) || (id == XmlEmbeddedExpressionStartDelimiter) || (id == XmlEmbeddedExpressionEndDelimiter);
		/// <summary>
		/// XmlDocCommentText plus the three ids 11255-11257, with the start delimiter as the upper
		/// bound.
		/// </summary>
		public static bool IsXmlDocumentationCommentClassificationType(int id) => (id == XmlDocCommentText) || (id >= XmlDocumentationCommentContent) && (id <= XmlDocumentationCommentStartDelimiter);
		public static bool IsXmlDocumentationTagClassificationType(int id) => id == XmlDocCommentTag;
	}
}
