using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Describes the file a binary assembly was loaded from, so a cached copy can be checked against it.</summary>
	public interface IBinaryAssemblyMetadata
	{
		DateTime? LastModifiedDateTime { get; }
		string Location { get; }
		long? Size { get; }
	}
}
