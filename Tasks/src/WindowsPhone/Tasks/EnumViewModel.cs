/*
 * Builds a display list for an enum type: setting EnumType reads each public static field, that
 * is, each enum member, and maps it to its Description text. That text is a localized string when
 * the description names a resource key, and the member's own value is used when no Description is
 * present. Values is rebuilt on every set and is a lazy query, so reflection and resource lookups
 * run again each time it is enumerated.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace Telerik.WindowsPhone.Tasks
{
    public class EnumViewModel
    {
        private Type enumType;
        public System.Collections.Generic.IEnumerable<object> Values { get; private set; }

        [TypeConverter(typeof(TypeTypeConverter))]
        public Type EnumType
        {
            get { return this.enumType; }
            set
            {
                this.enumType = value;
                this.InitValues();
            }
        }

        private void InitValues()
        {
            this.Values = this.EnumType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Select<System.Reflection.FieldInfo, object>(field =>
                {
                    DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes.Length > 0)
                    {
                        string description = attributes[0].Description;
                        if (description.Contains("LocalizedKey"))
                        {
                            // For example "LocalizedKey:Daily" gives key "Daily"; if the lookup
                            // returns null or empty, the whole raw description is shown instead.
                            string resourceKey = description.Replace("LocalizedKey:", string.Empty);
                            string localized = Strings.ResourceManager.GetString(resourceKey);
                            return string.IsNullOrEmpty(localized) ? description : localized;
                        }

                        return description;
                    }

                    // For a static field the argument to GetValue is ignored, so this yields the
                    // member's value.
                    return field.GetValue(this.EnumType);
                });
        }
    }
}
