#region

using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Protocols.Ftp;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;

#endregion

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
    /// <summary>
    ///   Settings that affect the training of vision models.
    /// </summary>
    public class ClassifierTrainSettings : VisionSettings
    {
	    #region Model Information

        private ClassifierModelInformation modelInformation;
        /// <summary>
        /// The UI edits editCopy; modelInformation is updated from it only when SolutionGenerated
        /// becomes true, so an unsolved edit is dropped.
        /// </summary>
        private ClassifierModelInformation editCopy;

        /// <summary>
        ///   The model information object currently associated with this settings object.  All
        ///   changes made to the edit copy object and the record objects are reflected in the
        ///   object passed into this object.  This allows the UI bindings to only directly modify
        ///   the edit copy and still save the changes in the source object.
        /// </summary>
        public ClassifierModelInformation ModelInformation
		{
            // The getter returns the edit copy, not the object that was assigned.
            get => editCopy;
		    set
		    {
		        // Assigning null keeps the previous edit copy values; a later SolutionGenerated =
		        // true would then dereference null.
		        modelInformation = value;
		        if (modelInformation != null)
		        {
		            editCopy.Update(modelInformation);
		        }
		    }
		}	    

        #endregion        

        #region Is Positive Sample

        private bool isPositiveSample;

        public bool IsPositiveSample
        {
            get => isPositiveSample;
            set => UpdateValue(value, ref isPositiveSample);
        }

        #endregion

		#region Sample Point Count

		private int samplePointCount;

		public int SamplePointCount
		{
			get => samplePointCount;
			set => UpdateValue(value, ref samplePointCount);
		}

		#endregion

		#region X Move Range

		private double xMoveRange;

		public double XMoveRange
		{
			get => xMoveRange;
			set => UpdateValue(value, ref xMoveRange);
		}

		#endregion

		#region Y Move Range

		private double yMoveRange;

		public double YMoveRange
		{
			get => yMoveRange;
			set => UpdateValue(value, ref yMoveRange);
		}

		#endregion

		#region Z Move Range

		private double zMoveRange;

		public double ZMoveRange
		{
			get => zMoveRange;
			set => UpdateValue(value, ref zMoveRange);
		}

		#endregion

		#region Yaw Move Range

		private double yawMoveRange;

		public double YawMoveRange
		{
			get => yawMoveRange;
			set => UpdateValue(value, ref yawMoveRange);
		}

		#endregion

        #region Picture Dwell

        private int pictureDwell;

        public int PictureDwell
        {
            get => pictureDwell;
            set => UpdateValue(value, ref pictureDwell);
        }

        #endregion

		#region Image Scale Percent

		/// <summary>
		/// Only loaded and saved here; the value sent to the robot comes from ModelInformation.
		/// </summary>
		private double imageScalePercent;

		#endregion

		#region Solution Generated

		private bool solutionGenerated;

		/// <summary>
		///   Indicates whether the classifier solution was generated since the last edit screen initialization.
		///   When this property is set to true, changes in the edit information are propogated to the source object
		///   so that it can be persisted.  This allows the edit copy to be changed without affecting the current
		///   settings in case the user does not want to generate the solution and loses changes on the window close.
		///   No validation is performed on the edit copy or that the solution is generated before it is propogated
		///   back to the source object.  It is the responsibility of the client dialog code to do so.
		/// </summary>
		public bool SolutionGenerated
		{
			get => solutionGenerated;
			set
			{
				// UpdateValue reports whether the value changed, so only a false to true change
				// copies edits back; setting true twice copies once.
				if (UpdateValue(value, ref solutionGenerated) && SolutionGenerated)
				{
					modelInformation.Update(editCopy);
				}
			}
		}

        #endregion

		#region Positive Image Count Initialized

		private bool positiveImageCountInitialized;

		public bool PositiveImageCountInitialized
		{
			get => positiveImageCountInitialized;
			set => UpdateValue(value, ref positiveImageCountInitialized);
		}

		#endregion

		#region Total Positive Images

		private int totalPositiveImages;

		public int TotalPositiveImages
		{
			get => totalPositiveImages;
			set
			{
				UpdateValue(value, ref totalPositiveImages);
				// Any assignment, even the same value or zero, marks the count as known so the
				// ratio check runs.
				PositiveImageCountInitialized = true;
			}
		}

		#endregion

		#region Total Positive Images Status

		private string totalPositiveImagesStatus;

		public string TotalPositiveImagesStatus
		{
			get => totalPositiveImagesStatus;
			set => UpdateValue(value, ref totalPositiveImagesStatus);
		}

		#endregion

		#region Negative Image Count Initialized

		private bool negativeImageCountInitialized;

		public bool NegativeImageCountInitialized
		{
			get => negativeImageCountInitialized;
			set => UpdateValue(value, ref negativeImageCountInitialized);
		}

		#endregion

		#region Total Negative Images

		private int totalNegativeImages;

		public int TotalNegativeImages
		{
			get => totalNegativeImages;
			set
			{
				UpdateValue(value, ref totalNegativeImages);
				// Same rule as the positive count: the first report enables the ratio check.
				NegativeImageCountInitialized = true;
			}
		}

		#endregion

		#region Total Negative Images Status

		private string totalNegativeImagesStatus;

		public string TotalNegativeImagesStatus
		{
			get => totalNegativeImagesStatus;
			set => UpdateValue(value, ref totalNegativeImagesStatus);
		}

		#endregion

		/// <summary>
		///   The positive images of all positive and negative images.
		/// </summary>
		public ExtendedObservableCollection<ClassifierImage> PositiveImages { get; private set; }

		/// <summary>
		///   The negative images of all positive and negative images.
		/// </summary>
		public ExtendedObservableCollection<ClassifierImage> NegativeImages { get; private set; }

		#region Image Reader

		private IClassifierImageReader imageReader;

		/// <summary>
		///   The image reader used to updated the images associated with this settings object.
		/// </summary>
		public IClassifierImageReader ImageReader
		{
			get => imageReader;
			set => UpdateValue(value, ref imageReader);
		}

		#endregion

		#region Constructors

		public ClassifierTrainSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            isPositiveSample = true;
			samplePointCount = 5;
			xMoveRange = 10;
			yMoveRange = 10;
			zMoveRange = 10;
			yawMoveRange = 2;
            pictureDwell = 1000;
			imageScalePercent = 50;

			PositiveImages = new ExtendedObservableCollection<ClassifierImage>();
			NegativeImages = new ExtendedObservableCollection<ClassifierImage>();
            // The edit copy lives as long as this object, so the handler is attached once and
            // keeps image ROIs in step with the edit copy.
            editCopy = new ClassifierModelInformation("Temp");            
            editCopy.PropertyChanged += EditCopy_PropertyChanged;
        }

		#endregion

		#region Overrides

		/// <summary>
		/// Fields are set directly so that loading raises no change notifications. The defaults
		/// match the constructor.
		/// </summary>
		public override void Load(ISettingsService settingsService)
		{
			base.Load(settingsService);
			isPositiveSample = this.GetSetting(settingsService, nameof(IsPositiveSample), true);
			samplePointCount = this.GetSetting(settingsService, nameof(SamplePointCount), 5);
			xMoveRange = this.GetSetting(settingsService, nameof(XMoveRange), 10d);
			yMoveRange = this.GetSetting(settingsService, nameof(YMoveRange), 10d);
			zMoveRange = this.GetSetting(settingsService, nameof(ZMoveRange), 10d);
			yawMoveRange = this.GetSetting(settingsService, nameof(YawMoveRange), 2d);
			pictureDwell = this.GetSetting(settingsService, nameof(PictureDwell), 1000);
			imageScalePercent = this.GetSetting(settingsService, "ImageScalePercent", 50d);
		}

		public override void Save(ISettingsService settingsService)
		{
			base.Save(settingsService);
			this.SetSetting(settingsService, nameof(IsPositiveSample), isPositiveSample);
			this.SetSetting(settingsService, nameof(SamplePointCount), samplePointCount);
			this.SetSetting(settingsService, nameof(XMoveRange), xMoveRange);
			this.SetSetting(settingsService, nameof(YMoveRange), yMoveRange);
			this.SetSetting(settingsService, nameof(ZMoveRange), zMoveRange);
			this.SetSetting(settingsService, nameof(YawMoveRange), yawMoveRange);
			this.SetSetting(settingsService, nameof(PictureDwell), pictureDwell);
			this.SetSetting(settingsService, "ImageScalePercent", imageScalePercent);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		///   Handle the event indicating that the training/edit image folder files have been removed.  These are the
		///   actual removal notifications.
		///
		///   This method performs the operations necessary to update the images in question to reflect that they have
		///   been removed.
		/// </summary>
		/// <param name="path">The positive or negative image edit path.</param>
		/// <param name="fileName">The actual image file name.</param>
		public void TrainingImageRemoved(string path, string fileName)
		{
            // Remove the image
		    var images = path.StartsWith(ModelInformation.PositiveEditTrainingFolder) ? PositiveImages : NegativeImages;
            var item = images.FirstOrDefault(i => i.Name == fileName);
			if (item != null)
			{
				images.Remove(item);
			}
			// "Images" is raised even when nothing was removed.
			OnPropertyChanged("Images");
        }

		/// <summary>
		///   Handle the event indicating that the training/edit image folder files count has changed.
		///
		///   This method performs the operations necessary to update the counts in question.
		/// </summary>
		/// <param name="path">The positive or negative image edit path.</param>
		/// <param name="count">New number of images.</param>
		public void TrainingImageFileCountChanged(string path, int count)
		{
			if (path.StartsWith(ModelInformation.PositiveEditTrainingFolder))
			{
				TotalPositiveImages = count;
				// The status is the count with a leading ": ", for example ": 12".
				TotalPositiveImagesStatus = $": {count}";
			}
			else
			{
				TotalNegativeImages = count;
				TotalNegativeImagesStatus = $": {count}";
			}
		}		

		/// <summary>
		///   Handle the event indicating that new training/edit images have been detected.  These are associated with the provided
		///   existing object and added to the appropriate images collection.
		/// </summary>
		/// <param name="path">Classifier train edit folder.</param>
		/// <param name="file">File information that may not have been downloaded.</param>
		/// <param name="imageFile"></param>
		public void NewTrainingImageDetected(string path, DirectoryEntry file, string imageFile)
		{
			var isPositive = path.StartsWith(ModelInformation.PositiveEditTrainingFolder);
            var images = isPositive ? PositiveImages : NegativeImages;
			// An entry whose name is already in the target collection is ignored, so repeated
			// detection of one file adds it once.
			var item = images.Any(i => i.Name == file.EntryName) ? null : new ClassifierImage(ImageReader, path, file, imageFile);
            if (item != null)
            {
                // Image property changes are raised again on this object under the same names.
                item.PropertyChanged += Item_PropertyChanged;
                if (isPositive)
				{
					AddImage(item, PositiveImages);
                }
                else
                {
					AddImage(item, NegativeImages);
                }
				OnPropertyChanged("Images");
			}
		}

		/// <summary>
		///   Add an image into the collection at the proper index and initialize it with data we have available.
		/// </summary>
		/// <param name="item">The image.</param>
		/// <param name="images">The collection to add it to.</param>
		private void AddImage(ClassifierImage item, ExtendedObservableCollection<ClassifierImage> images)
        {
			// Find the index where the image should be to sort by date
	        var next = images.FirstOrDefault(i => i.Date > item.Date);

            // Get the index of the next item
            var index = next != null ? images.IndexOf(next) : -1;

            // Set initial ROI.  Since initialization requires paging, we can initialize this here.  The rest will initialize
            // when they are paged in.  We update ROI when it changes.
            item.ImageData.RoiX = ModelInformation.RoiX;
            item.ImageData.RoiY = ModelInformation.RoiY;
            item.ImageData.RoiWidth = ModelInformation.RoiWidth;
            item.ImageData.RoiHeight = ModelInformation.RoiHeight;

			// Insert the item at the proper index
		    if (index < 0)
		    {
			    images.Add(item);
            }
		    else
		    {
				images.Insert(index, item);
		    }
		}

		private void EditCopy_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            if (e.PropertyName == nameof(ClassifierModelInformation.RoiX))
            {
                // Each ROI edit is copied to every image in both collections so the shown regions
                // follow the edit copy.
                SetAllItemProperty(item => item.ImageData.RoiX = ModelInformation.RoiX);
            }
            if (e.PropertyName == nameof(ClassifierModelInformation.RoiY))
            {
                SetAllItemProperty(item => item.ImageData.RoiY = ModelInformation.RoiY);
            }
            if (e.PropertyName == nameof(ClassifierModelInformation.RoiWidth))
            {
                SetAllItemProperty(item => item.ImageData.RoiWidth = ModelInformation.RoiWidth);
            }
            if (e.PropertyName == nameof(ClassifierModelInformation.RoiHeight))
            {
                SetAllItemProperty(item => item.ImageData.RoiHeight = ModelInformation.RoiHeight);
            }
        }

        private void SetAllItemProperty(System.Action<ClassifierImage> setterAction)
        {
            foreach (var item in PositiveImages)
            {
                setterAction(item);
            }
            foreach (var item in NegativeImages)
            {
                setterAction(item);
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

		#endregion
	}
}
