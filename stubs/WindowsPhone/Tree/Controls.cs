// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Controls); not the real thing.
// Text, buttons, images, panels and layout containers. Nothing is drawn; each keeps its values and
// raises its events.
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Silverlight's TextBlock has Inlines as its content property, so it accepts Run and LineBreak
    /// children; here the content is the plain Text string.
    /// </summary>
    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(ForegroundProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextBox), new PropertyMetadata(TextWrapping.NoWrap));
        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(TextBox), null);

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)this.GetValue(TextWrappingProperty); }
            set { this.SetValue(TextWrappingProperty, value); }
        }

        public bool AcceptsReturn
        {
            get { return (bool)this.GetValue(AcceptsReturnProperty); }
            set { this.SetValue(AcceptsReturnProperty, value); }
        }

        internal override void OnLostFocus()
        {
            // The text goes back to its source when the box loses the focus, as on the phone.
            BindingExpression binding = this.GetBindingExpression(TextProperty);
            if (binding != null)
            {
                binding.UpdateSource();
            }

            base.OnLostFocus();
        }
    }

    public sealed class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(string.Empty));

        public string Password
        {
            get { return (string)this.GetValue(PasswordProperty); }
            set { this.SetValue(PasswordProperty, value); }
        }
    }

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);

        public ImageSource Source
        {
            get { return (ImageSource)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), null);

        public Orientation Orientation
        {
            get { return (Orientation)this.GetValue(OrientationProperty); }
            set { this.SetValue(OrientationProperty, value); }
        }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public RowDefinition()
        {
            this.Height = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Height is a plain property in this stub, but in Silverlight it is a dependency property,
        /// so it can be bound or styled there.
        /// </summary>
        public GridLength Height { get; set; }
    }

    /// <summary>
    /// Only the attached Row property is registered here. Columns, RowSpan and the Grid.GetRow and
    /// Grid.SetRow accessors, all of which Silverlight's Grid has, are absent.
    /// </summary>
    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);

        public Grid()
        {
            this.RowDefinitions = new Collection<RowDefinition>();
        }

        public Collection<RowDefinition> RowDefinitions { get; private set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// A finger presses and lifts on the button: it takes the focus, Tap is raised, then
        /// the click.
        /// </summary>
        internal void PerformClick()
        {
            if (!this.IsEnabled)
            {
                return;
            }

            this.Focus();
            this.RaiseTap();
            this.OnClick();
        }

        internal virtual void OnClick()
        {
            RoutedEventHandler handler = this.Click;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));

        public event RoutedEventHandler Checked;

        public event RoutedEventHandler Unchecked;

        public bool? IsChecked
        {
            get { return (bool?)this.GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        internal override void OnClick()
        {
            this.IsChecked = this.IsChecked != true;
            base.OnClick();
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton button = (ToggleButton)d;
            // IsThreeState and the Indeterminate event are absent, so a click only toggles between
            // true and false. A null value raises Unchecked here, where Silverlight raises
            // Indeterminate.
            RoutedEventHandler handler = (bool?)e.NewValue == true ? button.Checked : button.Unchecked;
            if (handler != null)
            {
                handler(button, new RoutedEventArgs());
            }
        }
    }
}
