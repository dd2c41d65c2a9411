/*
 * Resolves the key segment for a type or property: the Win32Value string when present, otherwise
 * the member's own name. ObjectExtension.ToDictionary uses both overloads to build its keys.
 */
using System;
using System.Reflection;
using TerminalService.Sdk.Attributes;

namespace TerminalService.Sdk.Extensions
{
    static class AttributeExtension
    {
        public static string GetAttrValueOrName(this PropertyInfo property)
        {
            var attr = property.GetCustomAttribute(typeof(Win32ValueAttribute));

            if (attr == null) return property.Name;
            return ((Win32ValueAttribute)attr).Value;
        }

        public static string GetAttrValueOrName(this Type type)
        {
            // A null type yields an empty string; the property overload has no such guard.
            if (type == null) return string.Empty;

            var attr = type.GetCustomAttribute(typeof(Win32ValueAttribute));

            if (attr == null) return type.Name;
            return ((Win32ValueAttribute)attr).Value;
        }
    }
}
