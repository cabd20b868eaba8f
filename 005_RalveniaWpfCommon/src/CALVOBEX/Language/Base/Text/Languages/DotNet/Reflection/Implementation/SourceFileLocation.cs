/*
 * Holds one source location as a key, a text range and an optional navigation offset, all set once
 * by the constructor and exposed read-only through private setters.
 */
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	public class SourceFileLocation : ISourceFileLocation, IKeyedObject {
		public SourceFileLocation(string key, TextRange textRange, int? navigationOffset) {
			Key = key;
			TextRange = textRange;
			NavigationOffset = navigationOffset;
		}
		public string Key { get; private set; }
		public int? NavigationOffset { get; private set; }
		public TextRange TextRange { get; private set; }

		/// <summary>
		/// The text form lists only Key and TextRange; NavigationOffset is left out.
		/// </summary>
		public override string ToString() {
			StringBuilder builder = new StringBuilder();
			builder.Append("SourceFileLocation[Key=");
			builder.Append(Key);
			builder.Append(", TextRange=");
			builder.Append(TextRange);
			builder.Append("]");
			return builder.ToString();
		}
	}
}
