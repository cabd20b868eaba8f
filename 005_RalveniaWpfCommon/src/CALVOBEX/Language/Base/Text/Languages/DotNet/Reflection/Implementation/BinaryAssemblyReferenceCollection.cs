using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>The assembly references of a binary assembly.</summary>
	public class BinaryAssemblyReferenceCollection : SimpleSynchronizedCollection<IAssemblyReference>, IBinaryAssemblyReferenceCollection
	{
		/// <summary>Gets or sets whether the collection is closed to changes; the loader sets it once the references are read.</summary>
		internal bool IsReadOnlyCore { get; set; }

		public override bool IsReadOnly => IsReadOnlyCore;
	}
}
