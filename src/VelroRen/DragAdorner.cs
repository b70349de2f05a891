/*
 * Decodes base64 text into a WPF image; invalid base64 makes Convert.FromBase64String throw a
 * FormatException, and the image keeps the stream as its StreamSource.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace VelroRen
{
    public static class DragAdorner
    {
        /// <summary>
        /// Decodes a base64 thumbnail as DragDropTopWindow's adorner does.
        /// </summary>
        public static BitmapImage ConvertImage(string base64)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(Convert.FromBase64String(base64));
            image.EndInit();
            return image;
        }
    }
}
