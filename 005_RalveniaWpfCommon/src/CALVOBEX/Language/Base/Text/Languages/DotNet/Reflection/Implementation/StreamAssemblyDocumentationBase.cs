/*
 * Finds XML documentation comments for type and member definitions in a stream a subclass
 * supplies. The first lookup scans the stream once, mapping the hash of each member's name
 * attribute to the byte offsets of its member elements; later lookups seek to those offsets and
 * read just that element. Found bodies go into a small most-recently-used list under one lock, and
 * Refresh drops both so the next lookup rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	public abstract class StreamAssemblyDocumentationBase : IAssemblyDocumentation {
		/// <summary>
		/// Maps a name-attribute hash to the offsets of member elements with that hash; colliding
		/// names share one entry, and null means the table is not yet built.
		/// </summary>
		private Dictionary<int, int[]> lookupTable;
		private List<RecentItem> recentItems = new List<RecentItem>();
		private const int MaxRecentItemCount = 30;
		private object mutex = new object();

		/// <summary>
		/// Called on each cache miss and disposed after the lookup, so every call must return a
		/// fresh stream; a null or non-seekable stream makes the lookup return null.
		/// </summary>
		protected abstract Stream GetStream();

		private void CreateLookupTable(Stream stream) {
			if (stream == null) throw new ArgumentNullException("stream");

			lookupTable = new Dictionary<int, int[]>();
			List<int> lineOffsets = new List<int>();
			int offset = (int)stream.Position;
			lineOffsets.Add(offset);

			// If the reader's detected encoding differs from Encoding.UTF8, the table stays empty
			// rather than null, so every lookup misses until Refresh. The reader is left
			// undisposed because disposing it would close the stream.
			StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024);
			reader.Read();
			if (reader.CurrentEncoding != Encoding.UTF8) {
				return;
			}
			stream.Position = offset;
			byte[] data = new byte[1024];
			int count = stream.Read(data, 0, 1024);
			int bufferOffset = 0;
			int index = -1;
			bool pendingCarriageReturn = false;
			// Records each line start: CR, LF or a CR LF pair ends a line, so in the bytes a CR LF
			// b the second line begins three bytes in.
			while (true) {
				index = FindIndex<byte>(data, index + 1, count, ch => (ch == 13) || (ch == 10));
				if (index == -1) {
					bufferOffset += count;
					count = stream.Read(data, 0, 1024);
					index = -1;
					// A CR ended the previous buffer; an LF opening this one belongs to it and is
					// skipped.
					if (pendingCarriageReturn) {
						pendingCarriageReturn = false;
						if ((count > 0) && (data[0] == 10)) {
							lineOffsets.Add((offset + bufferOffset) + 1);
							index++;
						}
						else
							lineOffsets.Add(offset + bufferOffset);
					}
					if (count <= 0) {
						break;
					}
				}
				else {
					if (data[index] == 13) {
						if (index < (count - 1)) {
							if (data[index + 1] == 10)
								lineOffsets.Add((offset + bufferOffset) + ++index + 1);
							else
								lineOffsets.Add((offset + bufferOffset) + index + 1);
							continue;
						}
						// A CR as the last byte in the buffer waits for the next read to see
						// whether an LF follows.
						pendingCarriageReturn = true;
						continue;
					}
					lineOffsets.Add((offset + bufferOffset) + index + 1);
				}
			}
			stream.Position = offset;
			XmlReader xmlReader = XmlReader.Create(stream);
			IXmlLineInfo xmlLineInfo = xmlReader as IXmlLineInfo;
			int length = (int)stream.Length;
			if (xmlLineInfo != null) {
				// Malformed XML ends the scan quietly, keeping the offsets gathered so far.
				try {
					while (!xmlReader.EOF) {
						xmlReader.Read();
						if ((((xmlReader.NodeType == XmlNodeType.Element) &&
									(xmlReader.Name == "member")) && (xmlLineInfo.LineNumber > 0)) && ((xmlLineInfo.LineNumber - 1) < lineOffsets.Count)) {
							// LinePosition is the 1-based column of the element name, so line
							// start plus column minus one reaches the name and one more step back
							// reaches the opening bracket; the result is clamped to the stream
							// length.
							int memberOffset = Math.Max(0, Math.Min(length, (lineOffsets[xmlLineInfo.LineNumber - 1] + (xmlLineInfo.LinePosition - 1)) - 1));
							string attribute = xmlReader.GetAttribute("name");
							// ReadInnerXml consumes the element; members with empty bodies are not
							// indexed.
							if ((!string.IsNullOrEmpty(attribute) && !string.IsNullOrEmpty(xmlReader.ReadInnerXml()))) {
								int hashCode = attribute.GetHashCode();
								int[] offsets;
								if (lookupTable.TryGetValue(hashCode, out offsets)) {
									int[] destinationArray = new int[offsets.Length + 1];
									Array.Copy(offsets, destinationArray, offsets.Length);
									destinationArray[destinationArray.Length - 1] = memberOffset;
									lookupTable[hashCode] = destinationArray;
								}
								else
									lookupTable.Add(hashCode, new int[] { memberOffset });
							}
						}
					}
				}
				catch (XmlException) {
				}
			}
		}
		private static int FindIndex<T>(T[] array, int startIndex, int length, Predicate<T> match) {
			for (int i = startIndex; i < length; i++) {
				if (match(array[i]))
					return i;
			}
			return -1;
		}
		/// <summary>
		/// A hit in the recent list moves to the front; a miss opens the stream outside the lock,
		/// then tries each offset for the key's hash and accepts only a member whose name equals
		/// the key, so hash collisions are ruled out.
		/// </summary>
		private IDocumentationProvider GetDocumentation(string key) {
			lock (mutex) {
				for (int i = 0; i < recentItems.Count; i++) {
					RecentItem item = recentItems[i];
					if (item.Key == key) {
						if (i > 0) {
							recentItems.RemoveAt(i);
							recentItems.Insert(0, item);
						}
						return new DocumentationProvider(item.Documentation);
					}
				}
			}

			using (Stream stream = GetStream()) {
				if (stream != null) {
					lock (mutex) {
						if (stream.CanSeek) {
							if (lookupTable == null)
								CreateLookupTable(stream);
							int hashCode = key.GetHashCode();
							int[] offsets;
							if (lookupTable.TryGetValue(hashCode, out offsets)) {
								foreach (int offset in offsets) {
									stream.Position = offset;
									try {
										XmlReader reader = XmlReader.Create(stream);
										if (!reader.EOF && reader.Read() && (((reader.NodeType == XmlNodeType.Element) && (reader.Name == "member")) &&
													(reader.GetAttribute("name") == key))) {
											string documentation = reader.ReadInnerXml();
											if (!string.IsNullOrEmpty(documentation)) {
												// The list is cut to 30 before the new entry goes in
												// front.
												if (recentItems.Count > 30)
													recentItems.RemoveRange(30, recentItems.Count - 30);
												recentItems.Insert(0, new RecentItem { Key = key, Documentation = documentation });
												return new DocumentationProvider(documentation);
											}
											// A matching member with an empty body ends the search
											// with null.
											return null;
										}
									}
									catch (XmlException) {
									}
								}
							}
						}
						return null;
					}
				}
			}
			return null;
		}
		public IDocumentationProvider GetDocumentation(ITypeDefinition typeDef) {
			if (typeDef == null) throw new ArgumentNullException("typeDef");
			string documentationKey = DocumentationProvider.GetDocumentationKey(typeDef);
			if (!string.IsNullOrEmpty(documentationKey))
				return GetDocumentation(documentationKey);
			return null;
		}
		/// <summary>
		/// Gets documentation associated with the type member definition if possible.
		/// </summary>
		/// <param name="typeMemberDef">The <see cref="ITypeMemberDefinition"/> to lookup documentation for.</param>
		/// <returns>An <see cref="IDocumentationProvider"/> item for the type member definition, or <see langword="null"/> if no documentation comments are present.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="typeMemberDef"/> is a null reference (Nothing in Visual Basic).</exception>
		public IDocumentationProvider GetDocumentation(ITypeMemberDefinition typeMemberDef) {
			if (typeMemberDef == null) throw new ArgumentNullException("typeMemberDef");
			{
				// Unwraps every ConstructedTypeMemberDefinition layer so the key comes from the
				// innermost wrapped definition.
				ConstructedTypeMemberDefinition constructedTypeMemberDefinition = typeMemberDef as ConstructedTypeMemberDefinition;
				while (constructedTypeMemberDefinition != null) {
					typeMemberDef = constructedTypeMemberDefinition.WrappedTypeMemberDefinition;
					constructedTypeMemberDefinition = typeMemberDef as ConstructedTypeMemberDefinition;
				}
			}
			string documentationKey = DocumentationProvider.GetDocumentationKey(typeMemberDef, true);
			if (!string.IsNullOrEmpty(documentationKey))
				return GetDocumentation(documentationKey);
			return null;
		}
		/// <summary>
		/// Invalidates the cache of documentation comments.
		/// </summary>
		public void Refresh() {
			lock (mutex) {
				lookupTable = null;
				recentItems.Clear();
			}
		}

		private class RecentItem {
			public string Documentation { get; set; }
			public string Key { get; set; }
		}
	}
}
