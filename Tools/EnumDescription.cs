/*
 * Finds the enum value's field by name; a value with no such field, such as combined flags, falls
 * back to its ToString text.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Tools
{
    public static class EnumDescription
    {
        /// <summary>枚举值的 [Description] 文字，没有时用其名称</summary>
        public static string GetEnumDescription(Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
