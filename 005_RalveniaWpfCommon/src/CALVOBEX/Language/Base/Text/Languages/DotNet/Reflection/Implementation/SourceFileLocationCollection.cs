/*
 * A synchronized list of source locations whose read-only state is set internally, with one shared
 * read-only Empty instance, and which can tell whether any of its locations covers a given one.
 */
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	internal class SourceFileLocationCollection : SimpleSynchronizedCollection<ISourceFileLocation>, ISourceFileLocationCollection {
		public static readonly ISourceFileLocationCollection Empty = new SourceFileLocationCollection() { IsReadOnlyCore = true };

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="IObservableCollection{TItem}"/> is read-only.
		/// </summary>
		internal bool IsReadOnlyCore { get; set; }

		/// <summary>
		/// True only when some non-null item has a Key equal to the location's Key and a TextRange
		/// that contains its range; a null location gives false.
		/// </summary>
		public bool Encloses(ISourceFileLocation location) {
			bool result = false;
			if (location != null) {
				foreach (ISourceFileLocation item in this) {
					if ((item != null) && (item.Key == location.Key)) {
						if (item.TextRange.Contains(location.TextRange)) {
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}
		public override bool IsReadOnly {
			get {
				return IsReadOnlyCore;
			}
		}
	}
}
