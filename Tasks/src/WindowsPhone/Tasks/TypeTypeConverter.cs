/*
 * Converts a string into a Type. CanConvertFrom accepts any source type that a string can be
 * assigned to, and ConvertFrom resolves the name with Type.GetType, which returns null instead of
 * throwing when no type matches.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Telerik.WindowsPhone.Tasks
{
    public class TypeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType.IsAssignableFrom(typeof(string));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return Type.GetType((string)value, false);
        }

        Type GetTypeFromAssembly(string typeName, Type knownType)
        {
            string knownTypeAssemblyName = knownType.AssemblyQualifiedName;
            return Type.GetType(knownTypeAssemblyName.Replace(knownType.FullName, typeName), false);
        }
    }
}
