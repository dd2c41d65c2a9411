using System;
using System.Linq;
using System.Reflection;

namespace TerminalService.Sdk.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Reads an enum value's EnumMember string by reflection, so MqMessageMethod.CreateTask
        /// gives "create_task". A member without the attribute yields an empty string.
        /// </summary>
        public static string GetValue<T>(this T value) where T : Enum
        {
            return typeof(T)
                       .GetTypeInfo()
                       .DeclaredMembers
                       .SingleOrDefault(x => x.Name == value.ToString())
                       ?.GetCustomAttribute<System.Runtime.Serialization.EnumMemberAttribute>(false)
                       ?.Value
                   ?? string.Empty;
        }
    }
}
