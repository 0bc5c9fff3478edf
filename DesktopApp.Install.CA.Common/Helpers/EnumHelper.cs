/*
 * Returns an enum value's display text from the DisplayAttribute on its member. A name backed by a
 * resource type is read through reflection, and a member without the attribute falls back to its
 * member name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public static class EnumHelper<T> where T :struct, Enum
    {
        public static string GetDisplayValue(T value)
        {
            // A value that is not a single defined member, such as combined flags or a cast
            // number, gives a null field, and the next call throws.
            var fieldInfo = value.GetType().GetField(value.ToString());

            var descriptionAttributes = fieldInfo.GetCustomAttributes(
                typeof(DisplayAttribute), false) as DisplayAttribute[];

            if (descriptionAttributes != null && descriptionAttributes.Length > 0 && descriptionAttributes[0].ResourceType != null)
                return LookupResource(descriptionAttributes[0].ResourceType, descriptionAttributes[0].Name);

            if (descriptionAttributes == null) return string.Empty;
            return (descriptionAttributes.Length > 0) ? descriptionAttributes[0].Name : value.ToString();
        }



        private static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            // Only a public static string property with no parameters, named by the key, counts;
            // otherwise the key itself is shown as the text.
            var staticPropertyWithNameKey = resourceManagerProvider.GetProperty(resourceKey, BindingFlags.Static | BindingFlags.Public, null, typeof(string), new Type[0], null);
            if (staticPropertyWithNameKey != null)
                return (string) staticPropertyWithNameKey.GetMethod.Invoke(null, null);

            return resourceKey;
        }
    }
}
