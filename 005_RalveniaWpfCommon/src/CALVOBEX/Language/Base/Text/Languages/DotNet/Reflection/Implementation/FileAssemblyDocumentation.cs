using System;
using System.IO;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents a documentation section of an assembly that uses a file as its underlying resource.
	/// </summary>
	public class FileAssemblyDocumentation : StreamAssemblyDocumentationBase
	{
		/// <summary>
		/// Starts as null so the first call to GetStream always sees a change and calls Refresh,
		/// even if the file size matches the zero default.
		/// </summary>
		private DateTime? fileLastModifiedDateTime;
		private long fileSize;
		private string path;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileAssemblyDocumentation"/> class.
		/// </summary>
		/// <param name="path">The path to the file used as the resource for this instance.</param>
		public FileAssemblyDocumentation(string path)
		{
			// An empty path is rejected with the same ArgumentNullException as a null one.
			if (String.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");

			this.path = path;
		}

		/// <summary>
		/// Gets the stream containing the documentation.
		/// </summary>
		/// <returns>A <see cref="Stream"/> containing the documentation or <see langword="null"/> if a stream could not be opened.</returns>
		protected override Stream GetStream()
		{
			try
			{
				if (File.Exists(path))
				{
					//Check the file last modified date and file size.  If it has changed then the documentation will be reloaded.
					var file = new FileInfo(path);
					DateTime lastModifiedDateTime = file.LastWriteTime.ToUniversalTime();
					long size = file.Length;

					// A change in either the UTC write time or the length counts as a new file,
					// and cached documentation is dropped through Refresh before the new stream is
					// returned.
					if (lastModifiedDateTime != fileLastModifiedDateTime || size != fileSize)
					{
						fileLastModifiedDateTime = lastModifiedDateTime;
						fileSize = size;
						Refresh();
					}

					// The caller owns the returned stream and must dispose it.
					return File.OpenRead(path);
				}
			}
			catch (ArgumentException) { }
			catch (DirectoryNotFoundException) { }
			catch (FileNotFoundException) { }
			catch (NotSupportedException) { }
			catch (PathTooLongException) { }
			catch (System.Security.SecurityException) { }
			catch (UnauthorizedAccessException) { }

			//No documentation could be loaded
			return null;
		}
	}
}
