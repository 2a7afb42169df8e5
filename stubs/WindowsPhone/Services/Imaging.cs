// Part of the stand-in for the Windows Phone 7.1 SDK (System.Windows.Media.Imaging); not the real thing.
// The stand-in phone draws nothing: a bitmap has its real size, and its pixels stay blank.
using System.IO;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }
    }

    /// <summary>
    /// A picture read from a file of the app; its size is known once it has been decoded.
    /// </summary>
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }

    /// <summary>
    /// A bitmap the app draws into.
    /// </summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            this.PixelWidth = pixelWidth;
            this.PixelHeight = pixelHeight;
        }

        /// <summary>
        /// Makes a bitmap of the element's arranged size with the element drawn in it.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)element.RenderSize.Width, (int)element.RenderSize.Height)
        {
            this.Render(element, transform);
        }

        /// <summary>
        /// Draws the element into the bitmap; the stand-in has no renderer, so the pixels stay blank.
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
        }

        /// <summary>
        /// Shows what was drawn; with nothing drawn there is nothing to redraw.
        /// </summary>
        public void Invalidate()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Writes the bitmap as a JPEG of the given size. Its pixels are blank, and JPEG has no
        /// transparency, so the picture is black.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            byte[] rgb = new byte[targetWidth * targetHeight * 3];
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}
