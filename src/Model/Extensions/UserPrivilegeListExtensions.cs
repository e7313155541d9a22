/*
 * Checks a privilege list against the requested privileges, where UserPrivilegeTypes is a generic
 * type parameter and not a fixed type. IncludesAnyOf needs one match, and IncludesAllOf needs
 * every requested defined value present. An empty request passes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class UserPrivilegeListExtensions
    {
        public static bool IncludesAnyOf<UserPrivilegeTypes>(this List<UserPrivilegeTypes> list, params UserPrivilegeTypes[] privileges)
        {
            list.EnsureObjectNotNull(nameof(list));
            privileges.EnsureObjectNotNull(nameof(privileges));

            // An empty request returns true, not false.
            if (privileges.Any())
            {
                return list.Select(x => x).Intersect(privileges).Any();
            }
            else
            {
                return true;
            }
        }

        public static bool IncludesAllOf<UserPrivilegeTypes>(this List<UserPrivilegeTypes> list, params UserPrivilegeTypes[] privileges)
        {
            list.EnsureObjectNotNull(nameof(list));
            privileges.EnsureObjectNotNull(nameof(privileges));

            // Values not defined in the enum are dropped before the check, so list {A} with
            // request {A, an undefined value} returns true. Enum.IsDefined throws
            // ArgumentException when the type argument is not an enum.
            privileges = privileges.Where(p => Enum.IsDefined(typeof(UserPrivilegeTypes), p)).ToArray();

            // All returns true when nothing is left after filtering.
            return privileges.All(p => list.Contains(p));
        }

    }
}
