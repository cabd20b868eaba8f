using System;
using System.Drawing;
using System.IO;

using Ralvenia.Common.Communication.Processes.Vision.Classification;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier
{
    /// <summary>
    /// Reads and resizes image data from a file for the classifier.
    /// </summary>
    internal class ClassifierImageReader : IClassifierImageReader
    {
        /// <summary>
        /// Thumbnails are one tenth of the original size on each side, e.g. 1920x1080 becomes
        /// 192x108.
        /// </summary>
        private const double thumbnailScale = 0.1;

        /// <summary>
        /// Create a thumbnail image from the image file in the specified file path.
        /// </summary>
        public byte[] GenerateThumbnailImage(string filePath, ClassifierImageData classifierImageData)
        {
            // A missing file yields an empty array rather than an exception, so callers must
            // handle zero-length thumbnails.
            if (!File.Exists(filePath))
                return new byte[0];
            else
                return GetImageBytes(GetThumbnailImage(filePath), System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Scale the image stored in the specified file path down by a fixed factor,
        /// keeping its aspect ratio.
        /// </summary>
        private static Image GetThumbnailImage(string filePath)
        {
            Image image = null;

            // Shared read access allows the file to stay open elsewhere while it is read.
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (MemoryStream buffer = new MemoryStream())
            {
                // The file is copied into memory first, and the bitmap is built from that buffer,
                // not from the file stream.
                stream.CopyTo(buffer);
                buffer.Position = 0;

                using (Bitmap original = new Bitmap(buffer))
                {
                    // Truncation means images smaller than 10 pixels on a side give a zero
                    // dimension.
                    int width = (int)(original.Width * thumbnailScale);
                    int height = (int)(original.Height * thumbnailScale);

                    // The abort callback never requests cancellation; the thumbnail is a new image
                    // that survives disposal of the original.
                    image = original.GetThumbnailImage(width, height, () => false, IntPtr.Zero);
                }
            }

            return image;
        }

        /// <summary>
        /// Obtain a byte array representing the serialized image.
        /// </summary>
        private static byte[] GetImageBytes(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The image passed in is never disposed here.
                image.Save(stream, format);

                return stream.ToArray();
            }
        }
    }
}
