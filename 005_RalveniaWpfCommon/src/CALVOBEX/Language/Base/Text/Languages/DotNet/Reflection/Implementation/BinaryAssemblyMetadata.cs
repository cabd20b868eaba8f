using System;
using System.IO;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Provides the file location, write time and size of a binary assembly.</summary>
	public class BinaryAssemblyMetadata : IBinaryAssemblyMetadata
	{
		/// <summary>Initializes an empty instance, filled in by its properties.</summary>
		public BinaryAssemblyMetadata() { }

		/// <summary>Initializes an instance for the assembly file; <see cref="Initialize"/> reads the file's details.</summary>
		public BinaryAssemblyMetadata(string location) { this.Location = location; }

		public DateTime? LastModifiedDateTime { get; set; }
		public string Location { get; set; }
		public long? Size { get; set; }

		/// <summary>Reads the write time and size of the file at <see cref="Location"/>; they stay <c>null</c> when there is no such file.</summary>
		public void Initialize()
		{
			if (!string.IsNullOrEmpty(Location) && File.Exists(Location))
			{
				var info = new FileInfo(Location);
				this.LastModifiedDateTime = info.LastWriteTimeUtc;
				this.Size = info.Length;
			}
		}
	}
}
