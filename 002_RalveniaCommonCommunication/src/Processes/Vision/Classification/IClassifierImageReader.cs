/*
 * Declares the creation of thumbnail image bytes from a file path and classifier image data.
 */
using System;

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
    public interface IClassifierImageReader
    {
        Byte[] GenerateThumbnailImage(string filePath, ClassifierImageData classifierImageData);
    }
}
