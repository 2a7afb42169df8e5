// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Controls); not the real thing.
// The bases of the controls: focus, content and panels with children.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public abstract class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);

        public bool IsEnabled
        {
            get { return (bool)this.GetValue(IsEnabledProperty); }
            set { this.SetValue(IsEnabledProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(ForegroundProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)this.GetValue(BackgroundProperty); }
            set { this.SetValue(BackgroundProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)this.GetValue(FontFamilyProperty); }
            set { this.SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Moves the focus here; the control that had it loses it first.
        /// </summary>
        public bool Focus()
        {
            // Silverlight's Focus also fails for a control whose IsTabStop is false or that is not
            // in the visual tree; this stub checks only IsEnabled and Visibility.
            if (!this.IsEnabled || this.Visibility != Visibility.Visible)
            {
                return false;
            }

            Control old = FocusManager.FocusedElement;
            if (old == this)
            {
                return true;
            }

            // The control taking the focus gets no GotFocus call here, though Silverlight raises
            // GotFocus on it.
            FocusManager.FocusedElement = this;
            if (old != null)
            {
                old.OnLostFocus();
            }

            return true;
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);

        // What the control shows: its content if that is an element, else the content through
        // the template.
        private UIElement child;

        public object Content
        {
            get { return this.GetValue(ContentProperty); }
            set { this.SetValue(ContentProperty, value); }
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)this.GetValue(ContentTemplateProperty); }
            set { this.SetValue(ContentTemplateProperty, value); }
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            if (this.child != null)
            {
                children.Add(this.child);
            }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property != ContentProperty && e.Property != ContentTemplateProperty)
            {
                return;
            }

            this.RemoveLogicalChild(this.child);
            this.child = this.Content as UIElement;
            // Content that is neither an element nor shown through a template gets no child at
            // all, whereas Silverlight shows such content as its ToString text.
            if (this.child == null && this.Content != null && this.ContentTemplate != null)
            {
                FrameworkElement root = (FrameworkElement)this.ContentTemplate.LoadContent(this);
                root.DataContext = this.Content;
                this.child = root;
            }

            this.AddLogicalChild(this.child);
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), null);

        public UIElement Content
        {
            get { return (UIElement)this.GetValue(ContentProperty); }
            set { this.SetValue(ContentProperty, value); }
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            if (this.Content != null)
            {
                children.Add(this.Content);
            }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ContentProperty)
            {
                this.RemoveLogicalChild(e.OldValue);
                this.AddLogicalChild(e.NewValue);
            }
        }
    }

    /// <summary>
    /// The children of a panel: each one added joins the panel's tree.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            this.owner.AddLogicalChild(item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            this.owner.RemoveLogicalChild(this[index]);
            base.SetItem(index, item);
            this.owner.AddLogicalChild(item);
        }

        protected override void RemoveItem(int index)
        {
            UIElement item = this[index];
            base.RemoveItem(index);
            this.owner.RemoveLogicalChild(item);
        }

        protected override void ClearItems()
        {
            List<UIElement> items = new List<UIElement>(this);
            base.ClearItems();
            foreach (UIElement item in items)
            {
                this.owner.RemoveLogicalChild(item);
            }
        }
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

        protected Panel()
        {
            this.Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        public Brush Background
        {
            get { return (Brush)this.GetValue(BackgroundProperty); }
            set { this.SetValue(BackgroundProperty, value); }
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            children.AddRange(this.Children);
        }
    }
}
