/*
 * Pairs a directory entry's name and modified time with image data built from a reader for one
 * classifier training image, and adds a selection flag whose setter goes through the base class
 * UpdateValue.
 */
using System;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
	/// <summary>
	///   Associates a <see cref="ClassifierImageData"/> with its location.
	/// </summary>
	public class ClassifierImage : NotifierBase
	{
		public ClassifierImageData ImageData { get; private set; }        
		public string Path { get; }
		public string Name { get; }
		/// <summary>
		/// Taken from the entry's modified time; the settings class inserts images in ascending
		/// order of this value.
		/// </summary>
		public DateTime Date { get; }
		
		#region Is Selected

		private bool isSelected;

		public bool IsSelected
		{
			get => isSelected;
			set => UpdateValue(value, ref isSelected);
		}

		#endregion

		public ClassifierImage(IClassifierImageReader imageReader, string path, DirectoryEntry file, string imageFile)
		{
			Path = path;
			Name = file.EntryName;
			Date = file.ModifiedTime;            
			// The image file is passed only to the image data; the entry supplies the name and
			// date.
			ImageData = new ClassifierImageData(imageReader, imageFile);
		}       
    }
}
