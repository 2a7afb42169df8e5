// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Data); not the real thing.
// Bindings: a dotted path read from the DataContext, followed through INotifyPropertyChanged,
// converted, and written back for TwoWay.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Data
{
    /// <summary>
    /// Silverlight's BindingMode also has OneTime (2), which this stub does not define; it has only
    /// OneWay and TwoWay.
    /// </summary>
    public enum BindingMode
    {
        OneWay = 1,
        TwoWay = 3
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Only Path, Mode, Converter and ConverterParameter are kept here. Silverlight's Binding also
    /// has a constructor that takes the path, plus Source, ElementName, RelativeSource,
    /// StringFormat, FallbackValue and TargetNullValue, none of which this stub has.
    /// </summary>
    public class Binding
    {
        public Binding()
        {
            this.Mode = BindingMode.OneWay;
        }

        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }
    }

    public sealed class BindingExpression
    {
        private readonly DependencyObject target;
        private readonly DependencyProperty property;
        private readonly List<object> watched = new List<object>();
        private object leaf;
        private PropertyInfo leafProperty;
        private bool isUpdatingSource;

        internal BindingExpression(Binding binding, DependencyObject target, DependencyProperty property)
        {
            this.ParentBinding = binding;
            this.target = target;
            this.property = property;
        }

        public Binding ParentBinding { get; private set; }

        internal bool IsUpdatingTarget { get; private set; }

        /// <summary>
        /// Writes the target's value to the source now (TextBox.Text waits for this or for the
        /// loss of focus).
        /// </summary>
        public void UpdateSource()
        {
            if (this.ParentBinding.Mode != BindingMode.TwoWay || this.leaf == null || this.leafProperty == null || !this.leafProperty.CanWrite)
            {
                return;
            }

            object value = this.target.GetValue(this.property);
            if (this.ParentBinding.Converter != null)
            {
                value = this.ParentBinding.Converter.ConvertBack(value, this.leafProperty.PropertyType, this.ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            else
            {
                value = XamlLoader.ConvertValue(value, this.leafProperty.PropertyType);
            }

            this.isUpdatingSource = true;
            try
            {
                // An exception from the source's setter reaches the caller here. Silverlight's
                // binding engine does not let it through, and reports it as a validation error
                // when ValidatesOnExceptions is set.
                this.leafProperty.SetValue(this.leaf, value, null);
            }
            finally
            {
                this.isUpdatingSource = false;
            }
        }

        internal void Detach()
        {
            this.Unwatch();
            this.leaf = null;
            this.leafProperty = null;
        }

        internal void OnTargetChanged()
        {
            // A focused text box keeps its text to itself until it loses the focus, as on the
            // phone; text set in code on a box without the focus goes back at once.
            if (!this.IsUpdatingTarget && !(this.target is TextBox && this.property == TextBox.TextProperty && FocusManager.GetFocusedElement() == this.target))
            {
                this.UpdateSource();
            }
        }

        private object FindSource()
        {
            // The DataContext property itself is bound against the parent's DataContext.
            if (this.property == FrameworkElement.DataContextProperty)
            {
                return this.target.TreeParent == null ? null : this.target.TreeParent.GetValue(FrameworkElement.DataContextProperty);
            }

            return this.target.GetValue(FrameworkElement.DataContextProperty);
        }

        /// <summary>
        /// Walks the path again from the source, listening to each object on it, and gives the
        /// target the value found (on attaching, and when the DataContext changes).
        /// </summary>
        internal void Refresh()
        {
            this.Unwatch();
            this.leaf = null;
            this.leafProperty = null;
            object current = this.FindSource();
            bool found = current != null;
            string path = this.ParentBinding.Path == null ? string.Empty : this.ParentBinding.Path.Path;
            // Only dots split the path. Indexers such as Items[0] and attached parts such as
            // (Grid.Row), which Silverlight paths accept, are looked up as whole property names.
            string[] parts = path.Length == 0 || path == "." ? new string[0] : path.Split('.');
            for (int i = 0; i < parts.Length && found; i++)
            {
                this.Watch(current);
                PropertyInfo info = XamlLoader.FindProperty(current.GetType(), parts[i]);
                if (info == null)
                {
                    found = false;
                    break;
                }

                this.leaf = current;
                this.leafProperty = info;
                current = info.GetValue(current, null);
                if (current == null && i < parts.Length - 1)
                {
                    found = false;
                }
            }

            object value = found ? current : this.property.DefaultValue;
            if (found && this.ParentBinding.Converter != null)
            {
                value = this.ParentBinding.Converter.Convert(value, this.property.PropertyType, this.ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            else if (found)
            {
                value = XamlLoader.ConvertValue(value, this.property.PropertyType);
            }

            // A value the property cannot hold leaves it at its default, as a failed binding does.
            Type type = Nullable.GetUnderlyingType(this.property.PropertyType) ?? this.property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = this.property.DefaultValue;
            }

            this.IsUpdatingTarget = true;
            try
            {
                this.target.SetValueCore(this.property, value);
            }
            finally
            {
                this.IsUpdatingTarget = false;
            }
        }

        private void Watch(object source)
        {
            INotifyPropertyChanged notifying = source as INotifyPropertyChanged;
            if (notifying != null)
            {
                notifying.PropertyChanged += this.OnSourcePropertyChanged;
            }

            this.watched.Add(source);
        }

        private void Unwatch()
        {
            foreach (object source in this.watched)
            {
                INotifyPropertyChanged notifying = source as INotifyPropertyChanged;
                if (notifying != null)
                {
                    notifying.PropertyChanged -= this.OnSourcePropertyChanged;
                }
            }

            this.watched.Clear();
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.isUpdatingSource && (string.IsNullOrEmpty(e.PropertyName) || this.IsOnPath(sender, e.PropertyName)))
            {
                this.Refresh();
            }
        }

        private bool IsOnPath(object sender, string name)
        {
            int index = this.watched.IndexOf(sender);
            string[] parts = this.ParentBinding.Path == null ? new string[0] : this.ParentBinding.Path.Path.Split('.');
            return index >= 0 && index < parts.Length && parts[index] == name;
        }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            this.Path = path ?? string.Empty;
        }

        public string Path { get; private set; }
    }
}
