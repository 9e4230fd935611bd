using System;
using System.Reflection;

namespace ZentaNor.Rest.Contracts.Enums.V1
{
    public static class StringValueExtensions
    {
        /// <summary>
        /// The string value the enum member is decorated with (<see cref="StringValueAttribute"/>); else its name.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<StringValueAttribute>()?.StringValue ?? value.ToString();
        }
    }
}
