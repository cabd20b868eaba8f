using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Ralvenia.Common.Communication.Processes.Vision.Classification;

namespace Ralvenia.Wpf.Common.Vision.Views.Processes.Robot.Classifier.Controls
{
    /// <summary>
    /// Converter to convert binary image data into a bitmap cropped to the region of interest
    /// </summary>
    public class ClassifierImageDataToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is ClassifierImageData classifierImageData) ? LoadImage(classifierImageData) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static CroppedBitmap LoadImage(ClassifierImageData classifierImageData)
        {
            // check we've got a valid image...
            var bytes = classifierImageData.Data;
            if (bytes == null || bytes.Length <= 0)
            {
                return null;
            }

            // load it...
            BitmapImage image = new BitmapImage();
            using (var memStream = new MemoryStream(bytes))
            {
                memStream.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad decodes the whole image during EndInit, so the bitmap stays usable after
                // the memory stream is disposed below.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = memStream;
                image.EndInit();
            }

            // convert roi region to a cropped image...
            // y coordinate is inverted so convert to full image
            int imageHeight = image.PixelHeight;

            // pixel coords are in microns to scale to pixels by calibration constant factor
            int roiCentreX = (int)(classifierImageData.RoiX * 0.1);
            // Stored Y counts up from the bottom of the image, so it is flipped against the pixel
            // height; for example RoiY 1000 in a 480 pixel image gives row 380.
            int roiCentreY = imageHeight - (int)(classifierImageData.RoiY * 0.1);
            // The 0.1 factor turns stored units into pixels, so a RoiWidth of 500 gives 50 pixels.
            int roiWidth = (int)(classifierImageData.RoiWidth * 0.1);
            int roiHeight = (int)(classifierImageData.RoiHeight * 0.1);

            // roi top left is actual x and y for crop rect
            // otherwise use 0 for limits...
            int x = Math.Max(0, roiCentreX - roiWidth / 2);
            int y = Math.Max(0, roiCentreY - roiHeight / 2);
            int right = Math.Min(image.PixelWidth, roiCentreX + roiWidth / 2);
            int bottom = Math.Min(image.PixelHeight, roiCentreY + roiHeight / 2);

            int cropWidth = right - x;
            int cropHeight = bottom - y;
            // A region lying wholly outside the image, or with zero size, leaves no area to crop
            // and gives no image.
            if (cropWidth <= 0 || cropHeight <= 0)
                return null;

            var cropBitmap = new CroppedBitmap(image, new System.Windows.Int32Rect(x, y, cropWidth, cropHeight));
            // Freezing makes the bitmap read-only and lets it be used from threads other than the
            // one that created it.
            cropBitmap.Freeze();

            return cropBitmap;
        }
    }
}
