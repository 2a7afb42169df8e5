// Stand-in for Wintellect Sterling, the app's object database, written from the app's own calls.
// This file holds the serialization: System.Text.Json over the public read/write properties.
namespace Wintellect.Sterling.Serialization
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization.Metadata;

    /// <summary>
    /// Marks a property that is never persisted, such as a plain password or runtime state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SterlingIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Turns records into JSON and back. Read-only properties are skipped, because they are
    /// computed from the stored ones and could not be set again when the record is read.
    /// </summary>
    internal static class SterlingSerializer
    {
        internal static readonly JsonSerializerOptions Options = CreateOptions();

        /// <summary>
        /// Makes a copy of the record through its JSON, so the caller never shares the stored one.
        /// </summary>
        internal static object Copy(object record, Type type)
        {
            return JsonSerializer.Deserialize(JsonSerializer.SerializeToUtf8Bytes(record, type, Options), type, Options);
        }

        private static JsonSerializerOptions CreateOptions()
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(RemoveIgnoredProperties);
            JsonSerializerOptions options = new JsonSerializerOptions();
            options.IgnoreReadOnlyProperties = true;
            options.TypeInfoResolver = resolver;
            return options;
        }

        private static void RemoveIgnoredProperties(JsonTypeInfo typeInfo)
        {
            for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
            {
                if (typeInfo.Properties[i].AttributeProvider.IsDefined(typeof(SterlingIgnoreAttribute), true))
                {
                    typeInfo.Properties.RemoveAt(i);
                }
            }
        }
    }
}
