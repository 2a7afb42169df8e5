// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Media); not the real thing.
// Walks the one tree there is: panel children, content, item containers, pivot items.

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            return reference.GetChildren().Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return reference.GetChildren()[childIndex];
        }
    }
}
