using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Represents a repository for storing a disk-cached set of assemblies.
	/// </summary>
	public class FileBasedAssemblyRepository : AssemblyRepositoryBase
	{
		#region AssemblyData Class

		/// <summary>
		/// One entry per distinct assembly. ReferenceCount counts the Add calls not yet matched by
		/// a Remove.
		/// </summary>
		private class AssemblyData
		{
			public IBinaryAssembly Assembly { get; set; }
			public int ReferenceCount { get; set; }
		}

		#endregion

		#region Private Static Fields

		/// <summary>
		/// Built lazily without a lock. Two threads may both compute the value, but they produce
		/// the same result, so the last write wins harmlessly.
		/// </summary>
		private static volatile string cachedProgramFilesPath;
		private static volatile List<string> cachedSearchPaths;

		#endregion

		#region Private Constants

		/// <summary>
		/// PruneCache enumerates with the pattern "*.Reflection.dat", so a change to this suffix
		/// must also be made there.
		/// </summary>
		private const string ReflectionFileSuffix = "Reflection.dat";

		#endregion

		#region Private Fields

		private List<AssemblyData> loadedAssemblies = new List<AssemblyData>();
		private object mutex = new object();

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FileBasedAssemblyRepository"/> class.
		/// </summary>
		/// <param name="cachePath">The path where the disk cache for the repository should reside.</param>
		public FileBasedAssemblyRepository(string cachePath)
		{
			this.CachePath = cachePath;
		}

		#endregion

		#region Private Static Methods

		/// <summary>
		/// Adds search paths for .NET Core reference assemblies.
		/// </summary>
		/// <param name="searchPaths">A <see cref="List&lt;T&gt;"/> of <see cref="string"/> objects containing paths to search for reference directories.</param>
		private static void AddNetCoreSearchPaths(List<string> searchPaths)
		{
			// Throws DirectoryNotFoundException when no dotnet\packs folder exists.
			// ProbeForDocumentation catches it and keeps whatever paths were already added.
			foreach (string netPacksPath in Directory.EnumerateDirectories(GetProgramFilesPath() + @"\dotnet\packs", "*.Ref"))
			{
				foreach (string versionPath in Directory.EnumerateDirectories(netPacksPath))
				{
					Version version;

					//Only look at .NET Core 3 and later
					if (Version.TryParse(Path.GetFileName(versionPath), out version) && version.Major >= 3)
					{
						// Each subfolder of ref is a target framework folder that may hold the XML
						// documentation files.
						foreach (string searchPath in Directory.EnumerateDirectories(versionPath + @"\ref"))
							searchPaths.Add(searchPath);
					}
				}
			}

			//Sort the search paths in ascending order, but reverse it.  This way .NET Core 4 comes before .NET Core 3,
			//etc.
			searchPaths.Sort();
			// This is an ordinal string sort, not a numeric one. For example "10.0" sorts before
			// "3.1", so after the reverse "3.1" is probed first.
			searchPaths.Reverse();
		}

		/// <summary>
		/// Adds search paths for .NET Framework reference assemblies.
		/// </summary>
		/// <param name="searchPaths">A <see cref="List&lt;T&gt;"/> of <see cref="string"/> objects containing paths to search for reference directories.</param>
		private static void AddNetFrameworkSearchPaths(List<string> searchPaths)
		{
			//Get the culture names of the current culture
			string languageName = CultureInfo.CurrentCulture.Name;
			// For a culture such as "en-US" this gives "en". For a neutral culture both names are
			// equal, so it is cleared to avoid probing the same folder twice.
			string twoLetterLanguageName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

			if (languageName == twoLetterLanguageName)
				twoLetterLanguageName = null;

			//Sort the version subdirectories of the .NET Framework reference assemblies search directory
			//in descending order.  This will attempt to load the latest version of the .NET Framework
			//before other versions.  This was done because there have been changes to the API between versions,
			//and it is more-likely that RALVENIA could be targetting one of the latest versions of the .NET Framework.
			List<string> paths = Directory.EnumerateDirectories(GetProgramFilesPath() + @" (x86)\Reference Assemblies\Microsoft\Framework\.NETFramework")
				.OrderByDescending(p => p)
				.ToList();

			//Add in .NET 4.x profiles
			int index = paths.FindLastIndex(p => p.EndsWith(@"\v4.0"));
			// The Client profile folder is inserted ahead of v4.0, so it is probed before the full
			// v4.0 folder.
			if (index != -1)
				paths.Insert(index, paths[index] + @"\Profile\Client");

			// For each framework version the order is full culture folder, then two-letter culture
			// folder, then the neutral folder. Localized documentation therefore wins over neutral
			// documentation.
			foreach (string frameworkPath in paths)
			{
				//Add the culture-specific path into the search paths
				try
				{
					string path = Path.Combine(frameworkPath, languageName);
					if (Directory.Exists(path))
						searchPaths.Add(path);
				}
				catch (ArgumentException) { }
				catch (DirectoryNotFoundException) { }
				catch (NotSupportedException) { }
				catch (PathTooLongException) { }
				catch (System.Security.SecurityException) { }
				catch (UnauthorizedAccessException) { }

				//Add the 2-letter culture-specific path into the search paths
				try
				{
					if (!String.IsNullOrEmpty(twoLetterLanguageName))
					{
						string path = Path.Combine(frameworkPath, twoLetterLanguageName);
						if (Directory.Exists(path))
							searchPaths.Add(path);
					}
				}
				catch (ArgumentException) { }
				catch (DirectoryNotFoundException) { }
				catch (NotSupportedException) { }
				catch (PathTooLongException) { }
				catch (System.Security.SecurityException) { }
				catch (UnauthorizedAccessException) { }

				//Add the main path into the search paths
				searchPaths.Add(frameworkPath);
			}
		}

		/// <summary>
		/// Gets the filename of the reflection file that would be associated with the specified assembly name.
		/// </summary>
		/// <param name="assemblyName">The assembly name to use.</param>
		/// <param name="metadata">The <see cref="IBinaryAssemblyMetadata"/> to use.</param>
		/// <returns>A <see cref="string"/> containing the filename of the reflection file that corresponds to <paramref name="assemblyName"/>.</returns>
		private static string GetCachedReflectionFilename(IAssemblyName assemblyName, IBinaryAssemblyMetadata metadata)
		{
			if (assemblyName == null)
				throw new ArgumentNullException("assemblyName");
			if (metadata == null)
				throw new ArgumentNullException("metadata");
			
			//Only hash on name and location.  We don't want changes to newer versions to cause the hash to change otherwise
			//additional orphaned reflection caches will be added into the cache directory.
			int hash = GetStableHashCode(assemblyName.Name) ^ GetStableHashCode(metadata.Location);

			// Only major.minor goes into the name. For example, version 4.0.30319.42000 of System
			// gives "System-v4.0-<hash>.Reflection.dat".
			string version;
			if (assemblyName.Version != null)
				version = assemblyName.Version.Major.ToString() + '.' + assemblyName.Version.Minor.ToString();
			else
				version = "0.0";

			return String.Format(CultureInfo.InvariantCulture, "{0}-v{1}-{2}.{3}", assemblyName.Name, version, hash.ToString("x", CultureInfo.InvariantCulture), ReflectionFileSuffix);
		}

		/// <summary>
		/// Gets a hash code for the specified string that is the same in every process.
		/// </summary>
		/// <param name="value">The string to hash.  This may be <see langword="null"/>.</param>
		/// <returns>The hash code of <paramref name="value"/>, or zero when it is <see langword="null"/>.</returns>
		private static int GetStableHashCode(string value)
		{
			if (value == null)
				return 0;

			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in value)
					hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		/// <summary>
		/// Gets the path of the Program Files directory.
		/// </summary>
		/// <returns>A <see cref="string"/> containing the path of the Program Files directory.  This operation respects
		/// process and operating-system architecture.</returns>
		private static string GetProgramFilesPath()
		{
			if (cachedProgramFilesPath == null)
			{
				string path = null;
				
				//Figure out the location of Program Files
				try
				{
					// On a 32-bit process on a 64-bit OS this returns the x86 folder, which is why
					// the " (x86)" suffix is stripped below.
					path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				}
				catch (ArgumentException) { }
				catch (PlatformNotSupportedException) { }
				catch (System.Security.SecurityException) { }

				// When the folder cannot be resolved, the standard default is used.
				if (String.IsNullOrEmpty(path))
					path = @"C:\Program Files";

				//Remove off (x86) to get just plain Program Files
				if (path.EndsWith(" (x86)"))
					path = path.Substring(0, path.Length - " (x86)".Length);

				//Remove off trailing \ because this can throw mismatches off later
				if (path.EndsWith(@"\", StringComparison.Ordinal))
					path = path.Substring(0, path.Length - 1);

				cachedProgramFilesPath = path;
			}

			return cachedProgramFilesPath;
		}

		/// <summary>
		/// Determines whether the specified file is an assembly documentation file.
		/// </summary>
		/// <param name="fileName">The filename to check.</param>
		/// <returns><see langword="true"/> if the file represents an assembly documentation file; otherwise, <see langword="false"/>.</returns>
		private static bool IsDocumentationFile(string fileName)
		{
			var file = new FileInfo(fileName);
			if (file.Exists)
			{
				//If the file is big, then it might be real otherwise we have to look more closely to
				//determine this.
				if (file.Length < 1024)
				{
					//Look for a redirect node.  If one is found, exclude this file because it is not a documentation file
					//but a redirect to something else.
					int lineCount = 0;
					foreach (string line in File.ReadLines(fileName))
					{
						if (line.Contains("<doc redirect="))
							return false;

						//If documentation is found, simply exit
						if (line.Contains("<doc>"))
							return true;

						//Stop after a certain number of lines if nothing was found
						if (++lineCount >= 5)
							break;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines if RALVENIA is currently hosted on the .NET Framework (Full).
		/// </summary>
		/// <returns><see langword="true"/> if RALVENIA is hosted on the .NET Framework; otherwise <see langword="false"/> if hosted on
		/// another framework.</returns>
		private static bool IsNetFramework()
		{
			// Environment.Version reports major 4 on every .NET Framework 4.x runtime and 3 or 5+
			// on .NET Core or .NET, so this test separates the two.
			return (Environment.Version.Major == 4);
		}

		/// <summary>
		/// Probes for a documentation file for the specified assembly.
		/// </summary>
		/// <param name="assembly">The <see cref="IBinaryAssembly"/> to find documentation for.</param>
		/// <returns>A <see cref="FileAssemblyDocumentation"/> object that contains the documentation if one was found; otherwise,
		/// <see langword="null"/> if no documentation could be found.</returns>
		private static FileAssemblyDocumentation ProbeForDocumentation(IBinaryAssembly assembly)
		{
			// Assembly names are matched to documentation files by name only, as in "System.Core"
			// to "System.Core.xml".
			string fileName = assembly.Name + ".xml";

			//.NET Core documents this assembly under a different name
			if (fileName == "System.Private.CoreLib.xml")
				fileName = "System.Runtime.xml";

			//Attempt to find a search paths for documentation.  This is cached for better performance in the future.
			List<string> searchPaths;
			// If an exception stops building partway, the partial list is still cached and kept
			// for the life of the process.
			if (cachedSearchPaths == null)
			{
				//Generate our search paths
				searchPaths = new List<string>();

				try
				{
					if (IsNetFramework())
						AddNetFrameworkSearchPaths(searchPaths);
					else
						AddNetCoreSearchPaths(searchPaths);
				}
				catch (ArgumentException) { }
				catch (DirectoryNotFoundException) { }
				catch (NotSupportedException) { }
				catch (PathTooLongException) { }
				catch (System.Security.SecurityException) { }
				catch (UnauthorizedAccessException) { }

				searchPaths.TrimExcess();

				cachedSearchPaths = searchPaths;
			}

			//Make a copy of the search paths so we can safely concurrently use these collections from multiple threads.
			searchPaths = new List<string>(cachedSearchPaths);

			//Add in the location of the assembly file to the search paths.  This will cause this path to be probed first
			//which will generally result in a pretty quick hit if that is the documentation files location.
			string assemblyLocation = !String.IsNullOrEmpty(assembly.Location) ? Path.GetDirectoryName(assembly.Location) : null;
			// Probing the assembly's own folder first also lets documentation next to a user
			// assembly win over SDK reference documentation.
			if (!String.IsNullOrEmpty(assemblyLocation))
				searchPaths.Insert(0, assemblyLocation);
			
			foreach (string path in searchPaths)
			{
				try
				{
					string file = Path.Combine(path, fileName);
					if (IsDocumentationFile(file))
						return new FileAssemblyDocumentation(file);
				}
				catch (ArgumentException) { }
				catch (DirectoryNotFoundException) { }
				catch (FileNotFoundException) { }
				catch (NotSupportedException) { }
				catch (PathTooLongException) { }
				catch (System.Security.SecurityException) { }
				catch (UnauthorizedAccessException) { }
			}

			return null;
		}

		#endregion

		#region Wrapped Binary Assembly Class

		/// <summary>
		/// A pass-through wrapper for every IBinaryAssembly this repository hands out, both freshly
		/// created and loaded from the cache.
		/// </summary>
		private class WrappedBinaryAssembly : IBinaryAssembly
		{
			#region Private Fields

			private IBinaryAssembly wrappedBinaryAssembly;

			#endregion

			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="WrappedBinaryAssembly"/> class.
			/// </summary>
			/// <param name="wrappedBinaryAssembly">The <see cref="IBinaryAssembly"/> that this object should wrap.</param>
			public WrappedBinaryAssembly(IBinaryAssembly wrappedBinaryAssembly)
			{
				if (wrappedBinaryAssembly == null)
					throw new ArgumentNullException("wrappedBinaryAssembly");

				this.wrappedBinaryAssembly = wrappedBinaryAssembly;
			}

			#endregion

			#region IBinaryAssembly Implementation

			public IBinaryAssemblyReferenceCollection AssemblyReferences
			{
				get { return wrappedBinaryAssembly.AssemblyReferences; }
			}

			/// <summary>
			/// Gets or sets the <see cref="IAssemblyDocumentation"/> for this assembly.
			/// </summary>
			public IAssemblyDocumentation Documentation
			{
				get { return wrappedBinaryAssembly.Documentation; }
				set { wrappedBinaryAssembly.Documentation = value; }
			}

			public IAssemblyName GetAssemblyName()
			{
				return wrappedBinaryAssembly.GetAssemblyName();
			}

			/// <summary>
			/// Gets a <see cref="INamespaceDefinition"/> that represents the global namespace in the assembly.
			/// </summary>
			/// <value>A <see cref="INamespaceDefinition"/> that represents the global namespace. This value will never be
			/// <see langword="null"/>.</value>
			public INamespaceDefinition GlobalNamespace
			{
				get { return wrappedBinaryAssembly.GlobalNamespace; }
			}

			public bool HasLoadErrors
			{
				get { return wrappedBinaryAssembly.HasLoadErrors; }
			}

			public DateTime? LastModifiedDateTime
			{
				get { return wrappedBinaryAssembly.LastModifiedDateTime; }
			}

			public string Location
			{
				get { return wrappedBinaryAssembly.Location; }
			}

			/// <summary>
			/// Gets the name of the assembly.
			/// </summary>
			/// <value>A <see cref="string"/> representing the name of the assembly. This value will never be
			/// <see langword="null"/> or a zero-length <see cref="string"/>.</value>
			public string Name
			{
				get { return wrappedBinaryAssembly.Name; }
			}

			/// <summary>
			/// Gets a <see cref="INamespaceDefinitionCollection"/> containing the namespaces that are part of this assembly.
			/// </summary>
			/// <value>A <see cref="INamespaceDefinitionCollection"/> containing the namespaces that are part of this assembly.
			/// This will never be <see langword="null"/>.</value>
			public INamespaceDefinitionCollection Namespaces
			{
				get { return wrappedBinaryAssembly.Namespaces; }
			}

			public long? Size
			{
				get { return wrappedBinaryAssembly.Size; }
			}

			public override string ToString()
			{
				return wrappedBinaryAssembly.ToString();
			}

			public string ToTreeString()
			{
				return wrappedBinaryAssembly.ToTreeString();
			}

			#endregion
		}

		#endregion

		#region IAssemblyRepository Implementation

		/// <summary>
		/// Matching first by reference and then by assembly name means two instances of the same
		/// assembly share one entry and one count.
		/// </summary>
		public override void Add(IBinaryAssembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");

			lock (mutex)
			{
				//Search for a duplicate assembly reference, incrementing the reference count
				//if the same assembly has been added.
				for (int i = loadedAssemblies.Count - 1; i >= 0; i--)
				{
					if (loadedAssemblies[i].Assembly == assembly)
					{
						loadedAssemblies[i].ReferenceCount++;
						return;
					}
				}

				//Attempt to find the same assembly, incrementing the reference count if the same
				//version gets added multiple times.
				IAssemblyName assemblyName = assembly.GetAssemblyName();
				if (assemblyName != null)
				{
					for (int i = loadedAssemblies.Count - 1; i >= 0; i--)
					{
						IAssemblyName loadedAssemblyName = loadedAssemblies[i].Assembly.GetAssemblyName();

						if (assemblyName.Equals(loadedAssemblyName))
						{
							loadedAssemblies[i].ReferenceCount++;
							return;
						}
					}
				}

				//The assembly hasn't been added before, so add it in.
				loadedAssemblies.Add(new AssemblyData()
					{
						Assembly = assembly,
						ReferenceCount = 1
					});
			}
		}

		/// <summary>
		/// Gets or sets the path were the cached reflection information files will be stored.
		/// </summary>
		public string CachePath { get; set; }

		/// <summary>
		/// Creates a new <see cref="IBinaryAssembly"/> object that represents the specified <see cref="Assembly"/>.
		/// </summary>
		/// <param name="assembly">The assembly to represent.</param>
		/// <param name="assemblyName">An <see cref="IAssemblyName"/> describing the information about the assembly.</param>
		/// <param name="metadata">An <see cref="IBinaryAssemblyMetadata"/> describing the metadata for the assembly.</param>
		/// <returns>A new <see cref="IBinaryAssembly"/> object that represents the specified <see cref="Assembly"/>.</returns>
		protected override IBinaryAssembly Create(Assembly assembly, IAssemblyName assemblyName, IBinaryAssemblyMetadata metadata)
		{
			// The wrapper is applied here, so the instance that GetOrCreate serializes to the
			// cache file is the wrapped one.
			IBinaryAssembly result = base.Create(assembly, assemblyName, metadata);

			if (result != null)
				result = new WrappedBinaryAssembly(result);

			return result;
		}

		/// <summary>
		/// Retrieves the <see cref="IBinaryAssembly"/> for the specified <see cref="Assembly"/>.
		/// </summary>
		/// <param name="assembly">The <see cref="Assembly"/> that the documentation will be for.  This may be
		/// <see langword="null"/> if it could not be loaded.</param>
		/// <param name="assemblyName">An <see cref="IAssemblyName"/> describing the information about the assembly.</param>
		/// <param name="location">The physical file location of the assembly.</param>
		/// <returns>An <see cref="IBinaryAssembly"/> object if one exists for the specified assembly.</returns>
		protected override IBinaryAssembly GetOrCreate(Assembly assembly, IAssemblyName assemblyName, string location)
		{
			if (assemblyName == null)
				throw new ArgumentNullException("assemblyName");

			lock (mutex)
			{
				//Search for a duplicate assembly reference
				foreach (AssemblyData loadedAssembly in loadedAssemblies)
				{
					// The cached instance is returned without touching ReferenceCount. Counting
					// happens only in Add.
					if (assemblyName.Equals(loadedAssembly.Assembly.GetAssemblyName()))
						return loadedAssembly.Assembly;
				}

				//Fill in meta data
				var metadata = new BinaryAssemblyMetadata(location);
				// Metadata supplies the location, write time and size. These feed the cache
				// filename hash and are compared again later by PruneCache.
				metadata.Initialize();

				//First try to load the file from disk
				IBinaryAssembly result = null;

				if (!String.IsNullOrEmpty(CachePath))
				{
					string reflectionFile = GetCachedReflectionFilename(assemblyName, metadata);
					var serializer = new BinaryAssemblySerializer();

					reflectionFile = Path.Combine(CachePath, reflectionFile);
					if (File.Exists(reflectionFile))
					{
						try
						{
							using (var stream = new FileStream(reflectionFile, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								// A corrupt or unreadable cache file is swallowed and leaves
								// result null, which falls through to rebuilding it from the
								// assembly.
								result = serializer.LoadFromStream(metadata, stream);

								//Wrap the assembly to aid in thread-safe locking
								if (result != null && !(result is WrappedBinaryAssembly))
									result = new WrappedBinaryAssembly(result);
							}
						}
						catch (ArgumentException) { }
						catch (DirectoryNotFoundException) { }
						catch (FileNotFoundException) { }
						catch (IOException) { }
						catch (NotSupportedException) { }
						catch (System.Security.SecurityException) { }
						catch (UnauthorizedAccessException) { }
					}

					//If the file couldn't be loaded, create a new one based on the assembly
					if (result == null)
					{
						result = Create(assembly, assemblyName, metadata);
						// Assemblies with load errors or no location are never written to disk, so
						// a partial reflection is not cached permanently.
						if (result != null && !result.HasLoadErrors && !String.IsNullOrEmpty(result.Location))
						{
							//Ensure the directory exists
							bool exists = Directory.Exists(CachePath);

							if (!exists)
							{
								try
								{
									exists = (Directory.CreateDirectory(CachePath) != null);
								}
								catch (ArgumentException) { }
								catch (DirectoryNotFoundException) { }
								catch (IOException) { }
								catch (NotSupportedException) { }
								catch (System.Security.SecurityException) { }
								catch (UnauthorizedAccessException) { }
							}

							if (exists)
							{
								try
								{
									// FileMode.Create overwrites any existing file, including one
									// that failed to load above.
									using (var stream = new FileStream(reflectionFile, FileMode.Create, FileAccess.Write, FileShare.None))
									{
										serializer.SaveToStream(result, stream);
									}
								}
								catch (ArgumentException) { }
								catch (DirectoryNotFoundException) { }
								catch (FileNotFoundException) { }
								catch (IOException) { }
								catch (NotSupportedException) { }
								catch (System.Security.SecurityException) { }
								catch (UnauthorizedAccessException) { }
							}
						}
					}
				}
				else
				{
					result = Create(assembly, assemblyName, metadata);
				}

				// Documentation is probed on every GetOrCreate miss, whether the assembly came
				// from the cache or was freshly reflected.
				if (result != null)
					result.Documentation = ProbeForDocumentation(result);

				return result;
			}
		}

		/// <summary>
		/// Prunes the cache by deleting cached reflection files that are orphaned because their corresponding
		/// assemblies have been removed, updated or upgraded.
		/// </summary>
		public override void PruneCache()
		{
			lock (mutex)
			{
				//Ignore if there is no cache path, indicating cache is turned off or if the directory doesn't
				//exist indicating there is no cache.
				if (String.IsNullOrEmpty(CachePath) || !Directory.Exists(CachePath))
					return;

				var serializer = new BinaryAssemblySerializer();
				IEnumerable<string> files = null;
				
				try
				{
					files = Directory.EnumerateFiles(this.CachePath, "*.Reflection.dat");
				}
				catch (ArgumentException) { }
				catch (DirectoryNotFoundException) { }
				catch (PathTooLongException) { }
				catch (UnauthorizedAccessException) { }

				if (files != null)
				{
					foreach (string file in files)
					{
						try
						{
							//Load the reflection information without loading all the data.
							IBinaryAssemblyMetadata cachedVersion;
							BinaryAssemblyMetadata usedVersion = null;

							using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
							{
								cachedVersion = serializer.LoadMetadataFromStream(stream);
							}

							//Load the existing assembly from the hard disk and see if they match.
							if (cachedVersion != null)
							{
								usedVersion = new BinaryAssemblyMetadata(cachedVersion.Location);
								usedVersion.Initialize();
							}

							//Remove the file if it is for an assembly that doesn't exist, or if the assembly has changed.
							if (cachedVersion == null || String.IsNullOrEmpty(cachedVersion.Location) || cachedVersion.LastModifiedDateTime != usedVersion.LastModifiedDateTime || cachedVersion.Size != usedVersion.Size)
								File.Delete(file);
						}
						catch (ArgumentException) { }
						catch (DirectoryNotFoundException) { }
						catch (FileNotFoundException) { }
						catch (IOException) { }
						catch (NotSupportedException) { }
						catch (System.Security.SecurityException) { }
						catch (UnauthorizedAccessException) { }
					}
				}
			}
		}

		/// <summary>
		/// A null assembly falls through to GetAssemblyName and throws NullReferenceException.
		/// </summary>
		public override void Remove(IBinaryAssembly assembly)
		{
			lock (mutex)
			{
				//Remove the assembly from the list of currently-loaded assemblies
				int index = -1;
				for (int i = loadedAssemblies.Count - 1; i >= 0; i--)
				{
					if (loadedAssemblies[i].Assembly == assembly)
					{
						index = i;
						break;
					}
				}

				//Search for possible matching duplicates
				if (index == -1)
				{
					IAssemblyName assemblyName = assembly.GetAssemblyName();
					if (assemblyName != null)
					{
						for (int i = loadedAssemblies.Count - 1; i >= 0; i--)
						{
							IAssemblyName loadedAssemblyName = loadedAssemblies[i].Assembly.GetAssemblyName();

							if (assemblyName.Equals(loadedAssemblyName))
							{
								index = i;
								break;
							}
						}
					}
				}

				if (index != -1)
				{
					AssemblyData item = loadedAssemblies[index];
					// The entry is dropped once its count reaches zero. An assembly that was never
					// added is ignored.
					if (--item.ReferenceCount <= 0)
						loadedAssemblies.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the repository.
		/// </summary>
		/// <value>An object that can be used to synchronize access to the repository.</value>
		public override object SyncRoot
		{
			// Callers that lock SyncRoot take the same lock as Add, Remove, GetOrCreate and
			// PruneCache.
			get { return mutex; }
		}

		#endregion
	}
}
