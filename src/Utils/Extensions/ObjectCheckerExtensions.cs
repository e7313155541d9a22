/*
 * Guard helpers that throw ArgumentNullException naming the given property, using a shared default
 * message when none is passed. Both are extension methods, so they can be called on null.
 */
using System;

namespace Workstation.Utils.Extensions
{
    public static class ObjectCheckerExtensions
    {
        public static void EnsureObjectNotNull(this object obj, string propertyName, string errorMessage = null)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(propertyName, errorMessage ?? Constants.INVALID_VALUE_PROVIDED);
            }
        }

        public static void EnsureStringNotEmpty(this string str, string propertyName, string errorMessage = null)
        {
            // Whitespace-only strings are rejected as well, and they also raise
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(str))
            {
                throw new ArgumentNullException(propertyName, errorMessage ?? Constants.INVALID_VALUE_PROVIDED);
            }
        }
    }
}
