/*
 * Turns enum values into display text and localization keys. A DescriptionAttribute on the value's
 * field supplies the text, else the field name; keys take the form type name, "_Desc_", value
 * name, so Color.Red gives Color_Desc_Red.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Workstation.Utils
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum enumValue)
        {
            FieldInfo field = enumValue.GetType().GetField(enumValue.ToString(), BindingFlags.Public | BindingFlags.Static);

            // No field matches a combined flags value or an undefined number, since ToString then
            // gives text such as "Read, Write" or "5"; that text is returned as is.
            if (field == null)
            {
                return enumValue.ToString();
            }

            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }

            return field.Name;
        }

        public static string GetLocalizationKey(this Enum enumValue)
        {
            return string.Format(enumValue.GetLocalizationKeyFormat(), enumValue);
        }

        public static string GetLocalizationKeyFormat(this Enum enumValue)
        {
            Type enumType = enumValue.GetType();

            return string.Format("{0}_Desc_{{0}}", enumType.Name);
        }
    }
}
