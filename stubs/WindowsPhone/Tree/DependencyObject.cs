// Part of the stand-in for Silverlight for Windows Phone (System.Windows); not the real thing.
// The dependency property system: a per-object value store, metadata with change callbacks,
// values inherited down the element tree (DataContext) and the bindings that feed the store.
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }

        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            this.Property = property;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        // The XAML reader finds attached properties by owner type and name.
        private static readonly Dictionary<Type, Dictionary<string, DependencyProperty>> registered = new Dictionary<Type, Dictionary<string, DependencyProperty>>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            this.Name = name;
            this.PropertyType = propertyType;
            this.OwnerType = ownerType;
            object defaultValue = metadata == null ? null : metadata.DefaultValue;
            if (defaultValue == null && propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
            {
                defaultValue = Activator.CreateInstance(propertyType);
            }

            this.DefaultValue = defaultValue;
            this.Callback = metadata == null ? null : metadata.PropertyChangedCallback;
        }

        internal string Name { get; private set; }

        internal Type PropertyType { get; private set; }

        internal Type OwnerType { get; private set; }

        internal object DefaultValue { get; private set; }

        internal PropertyChangedCallback Callback { get; private set; }

        // An inherited property takes the parent's value where the element has none of its own.
        internal bool Inherits { get; set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Add(new DependencyProperty(name, propertyType, ownerType, typeMetadata));
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Add(new DependencyProperty(name, propertyType, ownerType, defaultMetadata));
        }

        private static DependencyProperty Add(DependencyProperty property)
        {
            lock (registered)
            {
                Dictionary<string, DependencyProperty> byName;
                if (!registered.TryGetValue(property.OwnerType, out byName))
                {
                    byName = new Dictionary<string, DependencyProperty>();
                    registered.Add(property.OwnerType, byName);
                }

                byName[property.Name] = property;
            }

            return property;
        }

        /// <summary>
        /// Finds a property by name on the type or its bases, running the type's static
        /// constructor first so that its fields are registered.
        /// </summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registered)
                {
                    Dictionary<string, DependencyProperty> byName;
                    DependencyProperty property;
                    if (registered.TryGetValue(t, out byName) && byName.TryGetValue(name, out property))
                    {
                        return property;
                    }
                }
            }

            return null;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private Dictionary<DependencyProperty, BindingExpression> bindings;

        public Dispatcher Dispatcher
        {
            get
            {
                return Deployment.Current.Dispatcher;
            }
        }

        // The element that holds this one in the tree (panel, content, item container, popup).
        internal DependencyObject TreeParent { get; private set; }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (this.values.TryGetValue(dp, out value))
            {
                return value;
            }

            if (dp.Inherits && this.TreeParent != null)
            {
                return this.TreeParent.GetValue(dp);
            }

            return dp.DefaultValue;
        }

        /// <summary>
        /// Sets a local value. A local value replaces a one-way binding; a two-way binding stays
        /// and takes the value back to its source.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression binding = this.GetBindingExpressionCore(dp);
            if (binding != null && binding.ParentBinding.Mode != BindingMode.TwoWay && !binding.IsUpdatingTarget)
            {
                this.bindings.Remove(dp);
                binding.Detach();
            }

            this.SetValueCore(dp, value);
        }

        internal bool HasLocalValue(DependencyProperty dp)
        {
            return this.values.ContainsKey(dp);
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            object oldValue = this.GetValue(dp);
            this.values[dp] = value;
            this.Changed(dp, oldValue, value);
        }

        internal BindingExpression GetBindingExpressionCore(DependencyProperty dp)
        {
            BindingExpression binding;
            if (this.bindings != null && this.bindings.TryGetValue(dp, out binding))
            {
                return binding;
            }

            return null;
        }

        internal BindingExpression SetBindingCore(DependencyProperty dp, Binding binding)
        {
            if (this.bindings == null)
            {
                this.bindings = new Dictionary<DependencyProperty, BindingExpression>();
            }

            BindingExpression old = this.GetBindingExpressionCore(dp);
            if (old != null)
            {
                old.Detach();
            }

            BindingExpression expression = new BindingExpression(binding, this, dp);
            this.bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        /// <summary>
        /// Joins this object to a parent in the tree (or leaves it, with null): inherited values
        /// that change with the move reach this object's bindings and its descendants.
        /// </summary>
        internal void SetTreeParent(DependencyObject parent)
        {
            object oldContext = this.GetValue(FrameworkElement.DataContextProperty);
            this.TreeParent = parent;
            if (!this.HasLocalValue(FrameworkElement.DataContextProperty))
            {
                object newContext = this.GetValue(FrameworkElement.DataContextProperty);
                if (!IsSameValue(oldContext, newContext))
                {
                    this.Changed(FrameworkElement.DataContextProperty, oldContext, newContext);
                }
            }
        }

        /// <summary>
        /// The children of this object in the tree, in order.
        /// </summary>
        internal virtual void CollectChildren(List<DependencyObject> children)
        {
        }

        internal List<DependencyObject> GetChildren()
        {
            List<DependencyObject> children = new List<DependencyObject>();
            this.CollectChildren(children);
            return children;
        }

        /// <summary>
        /// Lets a control react to a change of one of its properties before the callbacks of
        /// the metadata run.
        /// </summary>
        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Values and strings are the same when equal, other objects only when they are one
        /// object: a model that overrides Equals (by id) set anew is a change.
        /// </summary>
        private static bool IsSameValue(object oldValue, object newValue)
        {
            return object.ReferenceEquals(oldValue, newValue) || ((oldValue is ValueType || oldValue is string) && object.Equals(oldValue, newValue));
        }

        private void Changed(DependencyProperty dp, object oldValue, object newValue)
        {
            if (IsSameValue(oldValue, newValue))
            {
                return;
            }

            DependencyPropertyChangedEventArgs e = new DependencyPropertyChangedEventArgs(dp, oldValue, newValue);
            this.OnPropertyChangedInternal(e);
            if (dp.Callback != null)
            {
                dp.Callback(this, e);
            }

            if (this.bindings != null)
            {
                BindingExpression own = this.GetBindingExpressionCore(dp);
                if (own != null)
                {
                    own.OnTargetChanged();
                }

                if (dp == FrameworkElement.DataContextProperty)
                {
                    // A binding of DataContext itself reads the parent's DataContext, not its own.
                    foreach (BindingExpression binding in new List<BindingExpression>(this.bindings.Values))
                    {
                        if (binding != own)
                        {
                            binding.Refresh();
                        }
                    }
                }
            }

            if (dp.Inherits)
            {
                foreach (DependencyObject child in this.GetChildren())
                {
                    if (!child.HasLocalValue(dp))
                    {
                        child.Changed(dp, oldValue, newValue);
                    }
                    else if (child.GetBindingExpressionCore(dp) != null)
                    {
                        child.GetBindingExpressionCore(dp).Refresh();
                    }
                }
            }
        }
    }
}
