// Part of the stand-in for Silverlight for Windows Phone (System.Windows.Markup, the XAML reader);
// not the real thing. It reads the .xaml that the app embeds and builds the objects by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Names the property that the children of an element in XAML go to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public static class XamlLoader
    {
        internal const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The CLR namespaces of this assembly that the presentation namespace stands for.
        private static readonly string[] PresentationClrNamespaces = new string[]
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Documents",
            "System.Windows.Data", "System.Windows.Input"
        };

        private static readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        /// <summary>
        /// Opens the embedded XAML of a URI: "/Assembly;component/Path.xaml" in that assembly,
        /// "/Path.xaml" in any loaded one. Null where no assembly has it.
        /// </summary>
        public static Stream OpenXaml(Uri uri)
        {
            string path = uri.OriginalString;
            int query = path.IndexOf('?');
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }

            string assemblyName = null;
            int component = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0)
            {
                assemblyName = path.Substring(0, component).TrimStart('/');
                path = path.Substring(component + ";component".Length);
            }
            else if (!path.StartsWith("/", StringComparison.Ordinal))
            {
                path = "/" + path;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || (assemblyName != null && !string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (string.Equals(name, path, StringComparison.OrdinalIgnoreCase))
                    {
                        return assembly.GetManifestResourceStream(name);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the markup of the URI onto an existing object (a page, a user control, the
        /// application): its attributes, children and names; events go to its methods.
        /// </summary>
        public static void LoadComponent(object component, Uri uri)
        {
            XElement root = Read(uri);
            Reader reader = new Reader(component, null, null);
            reader.Fill(component, root);
            reader.Finish(component);
        }

        /// <summary>
        /// Creates the root object of the URI's markup (a page, a resource dictionary).
        /// </summary>
        public static object Load(Uri uri)
        {
            XElement root = Read(uri);
            Reader reader = new Reader(null, null, null);
            object result = reader.Create(root);
            reader.Finish(result);
            return result;
        }

        /// <summary>
        /// Makes the elements of a template anew; resources are looked up from where the
        /// template was written, then from the element that will hold them.
        /// </summary>
        internal static DependencyObject LoadTemplate(FrameworkTemplate template, FrameworkElement holder)
        {
            Reader reader = new Reader(template.Component, template.Scope, holder);
            object result = reader.Create(template.Markup);
            reader.Finish(result);
            return (DependencyObject)result;
        }

        private static XElement Read(Uri uri)
        {
            Stream stream = OpenXaml(uri);
            if (stream == null)
            {
                throw new IOException("No XAML resource " + uri.OriginalString);
            }

            using (stream)
            {
                return XDocument.Load(stream).Root;
            }
        }

        /// <summary>
        /// Converts a value to the type of a property: strings of the XAML forms (numbers,
        /// enums, thicknesses, grid lengths, colours to brushes, URIs, image paths), anything to
        /// a string, URIs to images, and numbers between their types.
        /// </summary>
        internal static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }

            if (value is Uri && type.IsAssignableFrom(typeof(BitmapImage)))
            {
                return new BitmapImage((Uri)value);
            }

            string text = value as string;
            if (text == null)
            {
                if (value is IConvertible && (type.IsPrimitive || type == typeof(decimal)))
                {
                    return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                }

                return value;
            }

            text = text.Trim();
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(double) && text == "Auto")
            {
                return double.NaN;
            }

            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }

            if (type == typeof(Thickness))
            {
                double[] lengths = Numbers(text);
                return lengths.Length == 1 ? new Thickness(lengths[0]) : lengths.Length == 2 ? new Thickness(lengths[0], lengths[1], lengths[0], lengths[1]) : new Thickness(lengths[0], lengths[1], lengths[2], lengths[3]);
            }

            if (type == typeof(GridLength))
            {
                if (string.Equals(text, "Auto", StringComparison.OrdinalIgnoreCase))
                {
                    return GridLength.Auto;
                }

                if (text.EndsWith("*", StringComparison.Ordinal))
                {
                    return new GridLength(text.Length == 1 ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                }

                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }

            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }

            if (type.IsAssignableFrom(typeof(SolidColorBrush)))
            {
                return new SolidColorBrush(ParseColor(text));
            }

            if (type.IsAssignableFrom(typeof(BitmapImage)))
            {
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            }

            return value;
        }

        private static double[] Numbers(string text)
        {
            string[] parts = text.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double[] numbers = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                numbers[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
            }

            return numbers;
        }

        private static Color ParseColor(string text)
        {
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                uint argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (text.Length <= 7)
                {
                    argb |= 0xff000000;
                }

                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }

            PropertyInfo named = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named == null)
            {
                throw new FormatException("Unknown colour " + text);
            }

            return (Color)named.GetValue(null, null);
        }

        /// <summary>
        /// Finds the CLR type of an element name: the presentation namespace stands for the
        /// platform's namespaces, a clr-namespace for that namespace in any loaded assembly.
        /// </summary>
        internal static Type ResolveType(XName name)
        {
            lock (types)
            {
                Type type;
                if (types.TryGetValue(name, out type))
                {
                    return type;
                }

                string ns = name.NamespaceName;
                string[] clrNamespaces = PresentationClrNamespaces;
                if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                {
                    // Only the CLR namespace is kept and any ";assembly=" part is dropped, so the
                    // type is sought in every assembly already loaded; the Silverlight XAML parser
                    // looks in the named assembly and loads it when needed.
                    clrNamespaces = new string[] { ns.Substring("clr-namespace:".Length).Split(';')[0] };
                }
                else if (ns != PresentationNamespace)
                {
                    throw new InvalidOperationException("Unknown XAML namespace " + ns);
                }

                foreach (string clrNamespace in clrNamespaces)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.IsDynamic ? null : assembly.GetType(clrNamespace + "." + name.LocalName);
                        if (type != null)
                        {
                            types.Add(name, type);
                            return type;
                        }
                    }
                }

                throw new InvalidOperationException("Unknown XAML type " + name);
            }
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            // The most derived declaration wins where a property hides another.
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo info = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null && info.GetIndexParameters().Length == 0)
                {
                    return info;
                }
            }

            return null;
        }

        /// <summary>
        /// One load: the component that gets the events, the name scope, the objects being built
        /// (for resources) and the bindings to set once the tree is whole.
        /// </summary>
        private sealed class Reader
        {
            private readonly object component;
            private readonly List<object> ancestors;
            private readonly FrameworkElement holder;
            private readonly Dictionary<string, object> names = new Dictionary<string, object>();
            private readonly List<Tuple<DependencyObject, DependencyProperty, Binding>> bindings = new List<Tuple<DependencyObject, DependencyProperty, Binding>>();

            public Reader(object component, List<object> scope, FrameworkElement holder)
            {
                this.component = component;
                this.ancestors = scope == null ? new List<object>() : new List<object>(scope);
                this.holder = holder;
            }

            public object Create(XElement element)
            {
                Type type = ResolveType(element.Name);
                object result = Activator.CreateInstance(type);
                FrameworkTemplate template = result as FrameworkTemplate;
                if (template != null)
                {
                    template.Markup = element.Elements().FirstOrDefault();
                    template.Component = this.component;
                    template.Scope = new List<object>(this.ancestors);
                    return template;
                }

                this.Fill(result, element);
                return result;
            }

            /// <summary>
            /// Gives the object its name scope and its bindings once everything is built.
            /// </summary>
            public void Finish(object root)
            {
                FrameworkElement element = root as FrameworkElement;
                if (element != null)
                {
                    element.NameScope = this.names;
                }

                foreach (Tuple<DependencyObject, DependencyProperty, Binding> binding in this.bindings)
                {
                    binding.Item1.SetBindingCore(binding.Item2, binding.Item3);
                }
            }

            public void Fill(object target, XElement element)
            {
                this.ancestors.Add(target);
                Type type = target.GetType();
                foreach (XAttribute attribute in element.Attributes())
                {
                    if (attribute.IsNamespaceDeclaration)
                    {
                        continue;
                    }

                    string ns = attribute.Name.NamespaceName;
                    if (ns == XamlNamespace)
                    {
                        if (attribute.Name.LocalName == "Name")
                        {
                            this.SetName(target, attribute.Value);
                        }

                        continue;
                    }

                    if (ns.Length != 0 && ns != PresentationNamespace && !ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                    {
                        // Designer-only attributes (d:, mc:) mean nothing at run time.
                        continue;
                    }

                    string name = attribute.Name.LocalName;
                    int dot = name.IndexOf('.');
                    if (dot > 0)
                    {
                        XNamespace ownerNamespace = ns.Length == 0 ? element.GetDefaultNamespace() : attribute.Name.Namespace;
                        Type owner = ResolveType(ownerNamespace + name.Substring(0, dot));
                        this.SetAttached(target, owner, name.Substring(dot + 1), this.Evaluate(attribute.Value));
                        continue;
                    }

                    EventInfo info = type.GetEvent(name);
                    if (info != null)
                    {
                        this.WireEvent(target, info, attribute.Value);
                    }
                    else if (name == "Name")
                    {
                        this.SetName(target, attribute.Value);
                    }
                    else
                    {
                        this.SetMember(target, name, this.Evaluate(attribute.Value));
                    }
                }

                List<object> content = new List<object>();
                foreach (XNode node in element.Nodes())
                {
                    XElement child = node as XElement;
                    if (child == null)
                    {
                        XText text = node as XText;
                        if (text != null && text.Value.Trim().Length > 0)
                        {
                            // Text content is only trimmed at its ends here, while XAML also folds
                            // each run of inner white space into one space.
                            content.Add(text.Value.Trim());
                        }

                        continue;
                    }

                    string local = child.Name.LocalName;
                    int dot = local.IndexOf('.');
                    if (dot > 0)
                    {
                        Type owner = ResolveType(child.Name.Namespace + local.Substring(0, dot));
                        if (owner.IsInstanceOfType(target))
                        {
                            this.SetPropertyElement(target, child, local.Substring(dot + 1));
                        }
                        else
                        {
                            this.SetAttached(target, owner, local.Substring(dot + 1), this.Create(child.Elements().First()));
                        }
                    }
                    else
                    {
                        object item = this.Create(child);
                        XAttribute key = child.Attribute(XName.Get("Key", XamlNamespace));
                        if (key != null)
                        {
                            ((ResourceDictionary)target).Add(key.Value, item);
                        }
                        else
                        {
                            content.Add(item);
                        }
                    }
                }

                if (content.Count > 0)
                {
                    this.SetContent(target, content);
                }

                this.ancestors.RemoveAt(this.ancestors.Count - 1);
            }

            private void SetName(object target, string name)
            {
                this.names[name] = target;
                FrameworkElement element = target as FrameworkElement;
                if (element != null)
                {
                    element.Name = name;
                }
            }

            private void WireEvent(object target, EventInfo info, string methodName)
            {
                for (Type t = this.component.GetType(); t != null; t = t.BaseType)
                {
                    MethodInfo method = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (method != null)
                    {
                        info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, this.component, method));
                        return;
                    }
                }

                throw new InvalidOperationException("No handler " + methodName + " on " + this.component.GetType());
            }

            private void SetContent(object target, List<object> content)
            {
                ContentPropertyAttribute attribute = (ContentPropertyAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(ContentPropertyAttribute), true);
                if (attribute == null)
                {
                    throw new InvalidOperationException(target.GetType() + " takes no content");
                }

                IList list = FindProperty(target.GetType(), attribute.Name).GetValue(target, null) as IList;
                if (list == null)
                {
                    this.SetMember(target, attribute.Name, content[0]);
                    return;
                }

                foreach (object item in content)
                {
                    list.Add(item);
                }
            }

            /// <summary>
            /// A property element: its children fill the collection the property holds
            /// (resources by key), or its one child becomes the value.
            /// </summary>
            private void SetPropertyElement(object target, XElement element, string name)
            {
                object current = FindProperty(target.GetType(), name).GetValue(target, null);
                if (!(current is IList) && !(current is ResourceDictionary))
                {
                    this.SetMember(target, name, this.Create(element.Elements().First()));
                    return;
                }

                // The objects being built may look resources up in the collection before the
                // target is done.
                this.ancestors.Add(current);
                foreach (XElement child in element.Elements())
                {
                    object item = this.Create(child);
                    if (current is ResourceDictionary)
                    {
                        ((ResourceDictionary)current).Add(child.Attribute(XName.Get("Key", XamlNamespace)).Value, item);
                    }
                    else
                    {
                        ((IList)current).Add(item);
                    }
                }

                this.ancestors.RemoveAt(this.ancestors.Count - 1);
            }

            private void SetMember(object target, string name, object value)
            {
                Binding binding = value as Binding;
                if (binding != null)
                {
                    this.bindings.Add(Tuple.Create((DependencyObject)target, DependencyProperty.Find(target.GetType(), name), binding));
                    return;
                }

                PropertyInfo info = FindProperty(target.GetType(), name);
                if (info == null)
                {
                    throw new InvalidOperationException("No property " + name + " on " + target.GetType());
                }

                info.SetValue(target, ConvertValue(value, info.PropertyType), null);
            }

            private void SetAttached(object target, Type owner, string name, object value)
            {
                DependencyProperty property = DependencyProperty.Find(owner, name);
                if (value is Binding)
                {
                    this.bindings.Add(Tuple.Create((DependencyObject)target, property, (Binding)value));
                    return;
                }

                if (property != null)
                {
                    ((DependencyObject)target).SetValue(property, ConvertValue(value, property.PropertyType));
                    return;
                }

                MethodInfo setter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                setter.Invoke(null, new object[] { target, ConvertValue(value, setter.GetParameters()[1].ParameterType) });
            }

            /// <summary>
            /// Reads an attribute's value: a markup extension ({StaticResource}, {Binding},
            /// {x:Null}) or the plain string.
            /// </summary>
            private object Evaluate(string text)
            {
                // Every value that starts with "{" is read as a markup extension here, so the XAML
                // escape "{}" for a literal brace fails, though Silverlight reads the text after
                // it as plain text.
                if (!text.StartsWith("{", StringComparison.Ordinal))
                {
                    return text;
                }

                string inner = text.Substring(1, text.Length - 2).Trim();
                int space = inner.IndexOf(' ');
                string kind = space < 0 ? inner : inner.Substring(0, space);
                List<string> arguments = SplitArguments(space < 0 ? string.Empty : inner.Substring(space + 1));
                switch (kind)
                {
                    case "x:Null":
                        return null;
                    case "StaticResource":
                        return this.FindResource(arguments[0]);
                    case "Binding":
                        Binding binding = new Binding();
                        foreach (string argument in arguments)
                        {
                            int equals = argument.IndexOf('=');
                            if (equals < 0)
                            {
                                binding.Path = new PropertyPath(argument);
                                continue;
                            }

                            string value = argument.Substring(equals + 1).Trim();
                            switch (argument.Substring(0, equals).Trim())
                            {
                                case "Path":
                                    binding.Path = new PropertyPath(value);
                                    break;
                                case "Mode":
                                    binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value);
                                    break;
                                case "Converter":
                                    binding.Converter = (IValueConverter)this.Evaluate(value);
                                    break;
                                case "ConverterParameter":
                                    binding.ConverterParameter = this.Evaluate(value);
                                    break;
                                // Parts such as ElementName, Source or RelativeSource throw here,
                                // though Silverlight's Binding accepts them.
                                default:
                                    throw new InvalidOperationException("Unknown binding part " + argument);
                            }
                        }

                        return binding;
                    // {TemplateBinding} and {RelativeSource} throw here, though Silverlight's XAML
                    // reader handles both.
                    default:
                        throw new InvalidOperationException("Unknown markup extension " + text);
                }
            }

            private static List<string> SplitArguments(string text)
            {
                List<string> arguments = new List<string>();
                int depth = 0;
                int start = 0;
                for (int i = 0; i <= text.Length; i++)
                {
                    if (i == text.Length || (text[i] == ',' && depth == 0))
                    {
                        string argument = text.Substring(start, i - start).Trim();
                        if (argument.Length > 0)
                        {
                            arguments.Add(argument);
                        }

                        start = i + 1;
                    }
                    else if (text[i] == '{')
                    {
                        depth++;
                    }
                    else if (text[i] == '}')
                    {
                        depth--;
                    }
                }

                return arguments;
            }

            /// <summary>
            /// A static resource: the dictionaries of the objects being built, innermost first,
            /// then the tree above the element that holds a template, then the application's.
            /// </summary>
            private object FindResource(string key)
            {
                for (int i = this.ancestors.Count - 1; i >= 0; i--)
                {
                    ResourceDictionary dictionary = this.ancestors[i] as ResourceDictionary;
                    if (dictionary == null && this.ancestors[i] is FrameworkElement)
                    {
                        dictionary = ((FrameworkElement)this.ancestors[i]).Resources;
                    }

                    if (dictionary != null && dictionary.Contains(key))
                    {
                        return dictionary[key];
                    }
                }

                if (this.holder != null)
                {
                    object found = this.holder.FindResource(key);
                    if (found != null)
                    {
                        return found;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.Contains(key))
                {
                    return Application.Current.Resources[key];
                }

                throw new InvalidOperationException("No resource " + key);
            }
        }
    }
}
