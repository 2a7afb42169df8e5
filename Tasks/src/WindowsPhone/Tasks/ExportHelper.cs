using System.Windows;
using System.Windows.Media.Imaging;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// Global helper methods for export
    /// </summary>
    /// <remarks>
    /// We assume that objects to be exported:
    /// 1. are visible on screen;
    /// 2. all fit screen (no fading, scrolling and etc);
    /// </remarks>
    public static class ExportHelper
    {
        /// <summary>
        /// ActualWidth and ActualHeight are zero until the element has been laid out, which is why
        /// exported elements must already be on screen.
        /// </summary>
        private static Size GetImageSize(FrameworkElement element)
        {
            return new Size(element.ActualWidth, element.ActualHeight);
        }

        public static BitmapSource GetElementImage(FrameworkElement element)
        {
            return GetBitmapSource(element);
        }
        
        private static BitmapSource GetBitmapSource(FrameworkElement element)
        {
            Size bitmapSize = GetImageSize(element); 
            // The casts truncate fractional sizes, so a 100.7 wide element gives a 100 pixel
            // bitmap; a zero size gives an empty image.
            WriteableBitmap bitmap = new WriteableBitmap((int)bitmapSize.Width, (int)bitmapSize.Height);
            // A null transform renders the element at its own origin, without its position on the
            // page.
            bitmap.Render(element, null);
            // The rendered pixels are not shown until the bitmap is invalidated.
            bitmap.Invalidate();

            return bitmap;
        }
    }
}
