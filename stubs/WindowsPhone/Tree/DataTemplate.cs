// Part of the stand-in for Silverlight for Windows Phone (System.Windows); not the real thing.
// A template is kept as its markup and made anew for each item that shows it.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    public abstract class FrameworkTemplate : DependencyObject
    {
        // The template's root element, in its document so that its prefixes still resolve.
        internal XElement Markup { get; set; }

        // The object whose methods the template's events go to.
        internal object Component { get; set; }

        // The objects around the template where it was written, for its static resources.
        internal List<object> Scope { get; set; }

        /// <summary>
        /// Makes the template's elements for one holder (an item container, an items control);
        /// they have their own name scope.
        /// </summary>
        internal DependencyObject LoadContent(FrameworkElement holder)
        {
            return this.Markup == null ? null : XamlLoader.LoadTemplate(this, holder);
        }
    }

    public class DataTemplate : FrameworkTemplate
    {
    }
}

namespace System.Windows.Controls
{
    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
    }
}
