// Part of the stand-in for Silverlight for Windows Phone (System.Windows); not the real thing.
// Keyed resources, loaded from XAML through Source, and the styles kept in them.
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows
{
    /// <summary>
    /// A named look for one type of element; nothing is drawn, so it is only kept.
    /// </summary>
    public sealed class Style : DependencyObject
    {
        public Style(Type targetType)
        {
            this.TargetType = targetType;
        }

        public Type TargetType { get; private set; }
    }

    /// <summary>
    /// Resources by key; the merged dictionaries answer for keys that this one lacks.
    /// </summary>
    public class ResourceDictionary : DependencyObject
    {
        private readonly Dictionary<object, object> entries = new Dictionary<object, object>();
        private readonly List<ResourceDictionary> mergedDictionaries = new List<ResourceDictionary>();
        private Uri source;

        public IList<ResourceDictionary> MergedDictionaries
        {
            get { return this.mergedDictionaries; }
        }

        /// <summary>
        /// Setting it loads the dictionary's XAML and takes its entries.
        /// </summary>
        public Uri Source
        {
            get
            {
                return this.source;
            }

            set
            {
                this.source = value;
                ResourceDictionary loaded = (ResourceDictionary)XamlLoader.Load(value);
                foreach (KeyValuePair<object, object> entry in loaded.entries)
                {
                    this.entries[entry.Key] = entry.Value;
                }
            }
        }

        public ICollection<object> Keys
        {
            get { return this.entries.Keys; }
        }

        /// <summary>
        /// The entry of that key here or in a merged dictionary; null where none has it.
        /// </summary>
        public object this[object key]
        {
            get
            {
                object value;
                if (this.entries.TryGetValue(key, out value))
                {
                    return value;
                }

                for (int i = this.mergedDictionaries.Count - 1; i >= 0; i--)
                {
                    if (this.mergedDictionaries[i].Contains(key))
                    {
                        return this.mergedDictionaries[i][key];
                    }
                }

                return null;
            }
        }

        public void Add(object key, object value)
        {
            this.entries.Add(key, value);
        }

        public bool Contains(object key)
        {
            if (this.entries.ContainsKey(key))
            {
                return true;
            }

            foreach (ResourceDictionary merged in this.mergedDictionaries)
            {
                if (merged.Contains(key))
                {
                    return true;
                }
            }

            return false;
        }

        public bool Remove(object key)
        {
            return this.entries.Remove(key);
        }
    }
}
