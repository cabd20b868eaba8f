/*
 * Loads a classifier image file into a byte array and carries four region-of-interest values
 * alongside it. The constructor fills Data once: nothing when the file is missing, the reader's
 * thumbnail output when a reader is given, and the raw file bytes otherwise. The four ROI setters
 * store their values through the base class's UpdateValue under their property names.
 */
using Ralvenia.Common.Core.Util;
using System.IO;

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
    /// <summary>
    /// Stores the image pixels associated with a vision classifier image.
    /// </summary>
    public class ClassifierImageData : NotifierBase
    {
        #region Members

        /// <summary>
        /// Scaling factor for image.
        /// </summary>
        public const double ImageScale = 0.1;

        private readonly IClassifierImageReader imageReader;

        private double roiX;
        private double roiY;
        private double roiWidth;
        private double roiHeight;

        #endregion

        #region Properties

        /// <summary>
        /// Set only by the constructor, and stays null when the image file does not exist.
        /// </summary>
        public byte[] Data { get; private set; }

        public double RoiX
        {
            get
            {
                return roiX;
            }
            set
            {
                UpdateValue(value, ref roiX, "RoiX");
            }
        }

        public double RoiY
        {
            get
            {
                return roiY;
            }
            set
            {
                UpdateValue(value, ref roiY, "RoiY");
            }
        }

        public double RoiWidth
        {
            get
            {
                return roiWidth;
            }
            set
            {
                UpdateValue(value, ref roiWidth, "RoiWidth");
            }
        }

        public double RoiHeight
        {
            get
            {
                return roiHeight;
            }
            set
            {
                UpdateValue(value, ref roiHeight, "RoiHeight");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// File.Exists returns false for a null, empty or missing path, so in each of those cases
        /// construction still succeeds and Data is left null.
        /// </summary>
        public ClassifierImageData(IClassifierImageReader imageReader, string imageFile)
        {
            // Make sure the file exists.
            if (!File.Exists(imageFile)) return;

            // If an image reader exists, then we need to use it to generate the thumbnail image.
            if (imageReader != null)
            {
                // The instance is passed along with the path, so the reader can work on this
                // object, for example through its ROI setters, before Data is assigned.
                this.Data = imageReader.GenerateThumbnailImage(imageFile, this);
            }
            else
            {
                // Without a reader, the whole file is read unchanged.
                this.Data = File.ReadAllBytes(imageFile);
            }
        }
        #endregion
    }
}
