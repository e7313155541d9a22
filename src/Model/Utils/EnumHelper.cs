/*
 * Parses a name or number case-insensitively into an enum value; with isRestricted, an undefined
 * numeric value gives objectType.GetDefault() instead.
 */
using System;
using Workstation.Utils;

namespace Workstation.Model.Utils
{
    public static class EnumHelper
    {
        public static object GetEnumValue(string stringValue, Type objectType, bool isRestricted = false)
        {
            var enumValue =  Enum.Parse(objectType, stringValue, ignoreCase: true);

            if (isRestricted && Enum.IsDefined(objectType, enumValue) == false)
                return objectType.GetDefault();

            return enumValue;
        }
    }
}
