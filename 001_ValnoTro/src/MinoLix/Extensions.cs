/*
 * Returns an enum value's Description attribute text when it has one, and otherwise its ToString
 * name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace MinoLix
{
    internal static class Extensions
    {

        public static string ToDescription(this Enum value)
        {
            // A combined flags value or an undefined number has no matching field, so its plain
            // string is returned.
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false).SingleOrDefault() as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }

    }
}
