using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Common.Logging;

namespace Workstation.View.Utils
{
    public static class BitmapImageHelpers
    {
        /// <summary>
        /// Creates a <see cref="BitmapImage"/> based on passed in Byte Array.
        /// </summary>
        /// <param name="imageData"></param>
        /// <returns>
        /// A BitmapImage or null if the Byte Array cannot be converted.
        /// </returns>
        public static BitmapImage ConvertByteToImage(byte[] imageData)
        {
            // Null or empty input gives null rather than an exception from the decoder.
            if (imageData == null || imageData.Length == 0)
            {
                return null;
            }

            var image = new BitmapImage();
            // The stream is disposed when the block ends, so OnLoad caching is what lets the image
            // outlive it; without it the pixels would be read from a closed stream.
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            // Freezing makes the image read-only and usable from threads other than the one that
            // built it.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Converts passed in <see cref="BitmapImage"/> to <see cref="byte"/> array.
        /// </summary>
        /// <param name="image"></param>
        /// <returns>
        /// byte[] or null.
        /// </returns>
        public static byte[] ConvertImageToByte(BitmapImage image)
        {
            byte[] data = null;
            if (image != null)
            {
                try
                {
                    // Both images are re-encoded as BMP so that images that look the same compare
                    // equal even if their source bytes or formats differ.
                    var encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    using (var ms = new MemoryStream())
                    {
                        encoder.Save(ms);
                        data = ms.ToArray();
                    }
                }
                catch (Exception)
                {
                }
            }

            return data;
        }

        /// <summary>
        /// Checks equality of to passed in BitmapImages
        /// </summary>
        /// <param name="image1"></param>
        /// <param name="image2"></param>
        /// <returns>
        /// True if passed in images are actually look the same, False otherwise.
        /// </returns>
        public static bool AreEqual(BitmapImage image1, BitmapImage image2)
        {
            // Same reference, or both null, counts as equal.
            if (image1 == image2)
            {
                // For Sure
                return true;
            }

            if (image1 == null || image2 == null)
            {
                return false;
            }

            var data1 = ConvertImageToByte(image1);
            var data2 = ConvertImageToByte(image2);
            // If either encoding failed, the images are equal only when both failed.
            if (data1 == null || data2 == null)
            {
                return data1 == data2;
            }

            return data1.SequenceEqual(data2);
        }

        /// <summary>
        /// Creates a <see cref="BitmapImage"/> based on passed in path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>A BitmapImage or null.</returns>
        public static BitmapImage CreateBitmapImageFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                // No OnLoad cache option is set here, so the file is read lazily; a bad path may
                // only fail later, outside this try.
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(path);
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a Canvas from the given path.
        /// This canvas includes an image control that has the image created from the given path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Canvas CreateCanvasImageFromPath(this string path)
        {
            // Returns an 18 by 18 canvas holding one image; an unreadable path still gives a
            // canvas with an empty image.
            var customImage = new Canvas();

            try
            {
                customImage.Height = 18;
                customImage.Width = 18;
                customImage.Children.Add(new Image()
                {
                    Width = 18,
                    Height = 18,
                    Source = CreateBitmapImageFromPath(path)
                });

                return customImage;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
