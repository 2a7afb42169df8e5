// Part of the stand-in for Silverlight for Windows Phone (Microsoft.Phone.Controls Pivot); not the
// real thing. A pivot shows one of its items at a time, the first one at the start.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class Pivot : Selector
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Pivot), null);

        private UIElement title;

        public Pivot()
        {
            // The first item is selected when the pivot is shown, once the page has built it.
            this.Loaded += delegate { this.EnsureSelection(); };
        }

        public object Title
        {
            get { return this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        internal override bool SelectsFirstItem
        {
            get { return this.IsLoaded; }
        }

        internal override void CollectChildren(List<DependencyObject> children)
        {
            if (this.title != null)
            {
                children.Add(this.title);
            }

            base.CollectChildren(children);
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == TitleProperty)
            {
                this.RemoveLogicalChild(this.title);
                this.title = e.NewValue as UIElement;
                this.AddLogicalChild(this.title);
            }
        }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);

        public object Header
        {
            get { return this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
    }
}
