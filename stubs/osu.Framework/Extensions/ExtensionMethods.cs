// Stand-in for the osu! framework: general extension methods (descriptions of enum members and types).
using System.ComponentModel;
using System.Reflection;

namespace osu.Framework.Extensions
{
    public static class ExtensionMethods
    {
        /// <summary>The [Description] of an enum member (or of a type, or of the value's type); otherwise its name.</summary>
        public static string GetDescription(this object value)
        {
            if (value == null) return string.Empty;

            var type = value as System.Type ?? value.GetType();
            var attribute = value is System.Enum
                ? type.GetField(value.ToString()!)?.GetCustomAttribute<DescriptionAttribute>()
                : type.GetCustomAttribute<DescriptionAttribute>();

            return attribute?.Description ?? (value is System.Type t ? t.Name : value.ToString());
        }
    }
}
