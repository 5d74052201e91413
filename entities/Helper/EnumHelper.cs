using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace ClassLibrary.Entities.Helper
{
    /// <summary>
    /// Reads the display texts of an enum's members.
    /// </summary>
    /// <typeparam name="T">An enum type (a nullable enum is accepted too).</typeparam>
    public static class EnumHelper<T>
    {
        /// <summary>
        /// The member's <see cref="DisplayAttribute"/> Name, else the member's name; a value that
        /// names no member gives its number, and null gives an empty string.
        /// </summary>
        public static string GetDisplayValue(T value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            var enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var name = Enum.GetName(enumType, value);
            if (name == null)
            {
                return value.ToString();
            }

            var member = enumType.GetField(name, BindingFlags.Public | BindingFlags.Static);
            var display = member == null
                ? null
                : member.GetCustomAttributes(typeof(DisplayAttribute), false).OfType<DisplayAttribute>().FirstOrDefault();
            if (display == null)
            {
                return name;
            }

            return display.GetName() ?? name;
        }
    }
}
