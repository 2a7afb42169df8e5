// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Media); not the real thing.
// Colours, brushes, fonts, image sources and geometries are values kept for whoever reads them;
// nothing is painted.
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color color = new Color();
            color.A = a;
            color.R = r;
            color.G = g;
            color.B = b;
            return color;
        }

        public static bool operator ==(Color color1, Color color2)
        {
            return color1.Equals(color2);
        }

        public static bool operator !=(Color color1, Color color2)
        {
            return !color1.Equals(color2);
        }

        public override bool Equals(object o)
        {
            return o is Color && ((Color)o).A == this.A && ((Color)o).R == this.R && ((Color)o).G == this.G && ((Color)o).B == this.B;
        }

        public override int GetHashCode()
        {
            return (this.A << 24) | (this.R << 16) | (this.G << 8) | this.B;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", this.A, this.R, this.G, this.B);
        }
    }

    /// <summary>
    /// Holds only three named colours, where Silverlight's Colors has many more; these three have
    /// the same values as Silverlight's.
    /// </summary>
    public static class Colors
    {
        public static Color Black
        {
            get { return Color.FromArgb(0xff, 0, 0, 0); }
        }

        public static Color White
        {
            get { return Color.FromArgb(0xff, 0xff, 0xff, 0xff); }
        }

        public static Color Transparent
        {
            get { return Color.FromArgb(0, 0xff, 0xff, 0xff); }
        }
    }

    public enum AlignmentY
    {
        Top,
        Center,
        Bottom
    }

    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }

    public abstract class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        /// <summary>
        /// This is a plain property here, where Silverlight's SolidColorBrush.Color is a dependency
        /// property, so nothing is told when it changes.
        /// </summary>
        public Color Color { get; set; }
    }

    public sealed class ImageBrush : Brush
    {
        public AlignmentY AlignmentY { get; set; }

        public Stretch Stretch { get; set; }

        public ImageSource ImageSource { get; set; }
    }

    /// <summary>
    /// What an Image shows; the bitmaps derive from it.
    /// </summary>
    public abstract class ImageSource : DependencyObject
    {
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            this.Source = familyName;
        }

        public string Source { get; private set; }

        public override string ToString()
        {
            return this.Source;
        }
    }

    /// <summary>
    /// What WriteableBitmap takes to place an element; the app passes none.
    /// </summary>
    public abstract class Transform : DependencyObject
    {
    }

    public abstract class Geometry : DependencyObject
    {
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }
}
