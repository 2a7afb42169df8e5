// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Input); not the real thing.
// Focus and the touch events the app handles.
using System.Windows.Controls;

namespace System.Windows.Input
{
    public static class FocusManager
    {
        // One screen, one focused control.
        internal static Control FocusedElement { get; set; }

        public static object GetFocusedElement()
        {
            return FocusedElement;
        }
    }

    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class ManipulationCompletedEventArgs : RoutedEventArgs
    {
    }
}
