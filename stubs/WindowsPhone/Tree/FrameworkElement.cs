// Part of the stand-in for Silverlight for Windows Phone (System.Windows); not the real thing.
// Elements of the tree: visibility, input, focus, layout sizes, DataContext, Loaded, name scopes,
// resources and styles. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    /// <summary>
    /// Carries no data here, unlike Silverlight's RoutedEventArgs, which has OriginalSource.
    /// </summary>
    public class RoutedEventArgs : EventArgs
    {
    }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);

        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public Visibility Visibility
        {
            get { return (Visibility)this.GetValue(VisibilityProperty); }
            set { this.SetValue(VisibilityProperty, value); }
        }

        public Size DesiredSize { get; private set; }

        public Size RenderSize { get; private set; }

        /// <summary>
        /// The element asks for its own Width/Height where set, else for the room it is offered.
        /// </summary>
        public void Measure(Size availableSize)
        {
            // DesiredSize here is the room offered, or the set Width/Height plus margin, and
            // children are never measured. In Silverlight, Measure goes through MeasureOverride,
            // so a panel sizes itself from its measured children.
            FrameworkElement element = this as FrameworkElement;
            if (element != null && !double.IsNaN(element.Width))
            {
                availableSize.Width = element.Width + element.Margin.Left + element.Margin.Right;
            }

            if (element != null && !double.IsNaN(element.Height))
            {
                availableSize.Height = element.Height + element.Margin.Top + element.Margin.Bottom;
            }

            this.DesiredSize = this.Visibility == Visibility.Collapsed ? new Size(0, 0) : availableSize;
        }

        /// <summary>
        /// Gives the element its size: its own Width/Height where set, else the room it is given,
        /// less its margin; the children get the same room inside it.
        /// </summary>
        public void Arrange(Rect finalRect)
        {
            double width = finalRect.Width;
            double height = finalRect.Height;
            FrameworkElement element = this as FrameworkElement;
            if (element != null)
            {
                width = double.IsNaN(element.Width) ? Math.Max(0, width - element.Margin.Left - element.Margin.Right) : element.Width;
                height = double.IsNaN(element.Height) ? Math.Max(0, height - element.Margin.Top - element.Margin.Bottom) : element.Height;
            }

            this.RenderSize = this.Visibility == Visibility.Collapsed ? new Size(0, 0) : new Size(width, height);
            // Each child gets the whole RenderSize at 0,0, and alignment and the position of
            // finalRect are ignored. In Silverlight a panel's ArrangeOverride places its children,
            // so a StackPanel, for one, stacks them.
            foreach (DependencyObject child in this.GetChildren())
            {
                UIElement childElement = child as UIElement;
                if (childElement != null)
                {
                    childElement.Arrange(new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
                }
            }
        }

        /// <summary>
        /// A finger taps the element: the nearest control takes the focus, then Tap and
        /// ManipulationCompleted bubble up from it.
        /// </summary>
        internal void PerformTap()
        {
            for (DependencyObject d = this; d != null; d = d.TreeParent)
            {
                Control control = d as Control;
                if (control != null && control.IsEnabled)
                {
                    control.Focus();
                    break;
                }
            }

            this.RaiseTap();
            ManipulationCompletedEventArgs args = new ManipulationCompletedEventArgs();
            for (UIElement element = this; element != null; element = element.TreeParent as UIElement)
            {
                if (element.ManipulationCompleted != null)
                {
                    element.ManipulationCompleted(element, args);
                }
            }
        }

        /// <summary>
        /// Raises Tap on the element and on each element above it; items and lists react on the
        /// way.
        /// </summary>
        internal void RaiseTap()
        {
            GestureEventArgs args = new GestureEventArgs();
            for (UIElement element = this; element != null; element = element.TreeParent as UIElement)
            {
                if (element.Tap != null)
                {
                    element.Tap(element, args);
                }

                element.OnTapped();
            }
        }

        internal virtual void OnTapped()
        {
        }

        internal virtual void OnLostFocus()
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = NewDataContextProperty();
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), null);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(string.Empty));

        private ResourceDictionary resources;

        public event RoutedEventHandler Loaded;

        public object DataContext
        {
            get { return this.GetValue(DataContextProperty); }
            set { this.SetValue(DataContextProperty, value); }
        }

        public double Width
        {
            get { return (double)this.GetValue(WidthProperty); }
            set { this.SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        public double ActualWidth
        {
            get { return this.RenderSize.Width; }
        }

        public double ActualHeight
        {
            get { return this.RenderSize.Height; }
        }

        public Thickness Margin
        {
            get { return (Thickness)this.GetValue(MarginProperty); }
            set { this.SetValue(MarginProperty, value); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)this.GetValue(HorizontalAlignmentProperty); }
            set { this.SetValue(HorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return (VerticalAlignment)this.GetValue(VerticalAlignmentProperty); }
            set { this.SetValue(VerticalAlignmentProperty, value); }
        }

        public object Tag
        {
            get { return this.GetValue(TagProperty); }
            set { this.SetValue(TagProperty, value); }
        }

        public Style Style
        {
            get { return (Style)this.GetValue(StyleProperty); }
            set { this.SetValue(StyleProperty, value); }
        }

        public string Name
        {
            get { return (string)this.GetValue(NameProperty); }
            set { this.SetValue(NameProperty, value); }
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (this.resources == null)
                {
                    this.resources = new ResourceDictionary();
                }

                return this.resources;
            }

            set
            {
                this.resources = value;
            }
        }

        // Set when the element is in a tree that is shown.
        internal bool IsLoaded { get; private set; }

        // The names of one XAML load (its root) or of one templated item (the template's root).
        internal Dictionary<string, object> NameScope { get; set; }

        public object FindName(string name)
        {
            for (DependencyObject d = this; d != null; d = d.TreeParent)
            {
                FrameworkElement element = d as FrameworkElement;
                if (element != null && element.NameScope != null)
                {
                    object found;
                    return element.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }

            return null;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return this.GetBindingExpressionCore(dp);
        }

        /// <summary>
        /// Looks a resource up from this element to the root, then in the application's.
        /// </summary>
        internal object FindResource(object key)
        {
            for (DependencyObject d = this; d != null; d = d.TreeParent)
            {
                FrameworkElement element = d as FrameworkElement;
                if (element != null && element.resources != null && element.resources.Contains(key))
                {
                    return element.resources[key];
                }
            }

            if (Application.Current != null && Application.Current.Resources.Contains(key))
            {
                return Application.Current.Resources[key];
            }

            return null;
        }

        /// <summary>
        /// The element and all below it are now part of a shown tree: Loaded is raised on each,
        /// parents first. Navigation calls it on the page each time the page is shown; adding to
        /// a loaded parent calls it too.
        /// </summary>
        internal void OnLoadedTree()
        {
            this.IsLoaded = true;
            RoutedEventHandler handler = this.Loaded;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }

            foreach (DependencyObject child in this.GetChildren())
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null)
                {
                    element.OnLoadedTree();
                }
            }
        }

        /// <summary>
        /// Puts a child under this element (or takes it away): it inherits the DataContext, and
        /// it is loaded when this element is.
        /// </summary>
        internal void AddLogicalChild(object child)
        {
            DependencyObject d = child as DependencyObject;
            if (d == null)
            {
                return;
            }

            if (d.TreeParent != null && d.TreeParent != this)
            {
                FrameworkElement old = d.TreeParent as FrameworkElement;
                if (old != null)
                {
                    old.RemoveLogicalChild(d);
                }
            }

            d.SetTreeParent(this);
            FrameworkElement element = d as FrameworkElement;
            if (element != null && this.IsLoaded)
            {
                element.OnLoadedTree();
            }
        }

        internal void RemoveLogicalChild(object child)
        {
            DependencyObject d = child as DependencyObject;
            if (d == null || d.TreeParent != this)
            {
                return;
            }

            d.SetTreeParent(null);
        }

        private static DependencyProperty NewDataContextProperty()
        {
            DependencyProperty property = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
            property.Inherits = true;
            return property;
        }
    }
}
