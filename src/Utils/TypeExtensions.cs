/*
 * Reflection helpers that check whether a type derives from a given open generic class, produce a
 * default value for a type, and list public instance properties. For an interface, the property
 * list also includes properties from every interface it inherits.
 */
namespace Workstation.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    public static class TypeExtensions
    {
        public static bool IsSubclassOfRawGeneric(this Type toCheck, Type generic)
        {
            // Walks only the base-class chain up to object, so interfaces are never matched. For a
            // class deriving from List<int>, passing typeof(List<>) matches on the first step.
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        public static object GetDefault(this Type type)
        {
            if (type.IsValueType)
            {
                // Reads only a DefaultValueAttribute declared on the type itself, not inherited
                // ones. If there are several, the first one is used.
                var attributes = type.GetCustomAttributes(typeof(DefaultValueAttribute), false) as DefaultValueAttribute[];
                if (attributes != null && attributes.Length > 0)
                {
                    return attributes[0].Value;
                }
                else
                {
                    // With no attribute, a value type gets its zero-initialized instance, for
                    // example 0 for int.
                    return Activator.CreateInstance(type);
                }
            }
            else
            {
                return null;
            }
        }

        public static PropertyInfo[] GetPublicProperties(this Type type)
        {
            if (type.IsInterface)
            {
                // Breadth-first walk over the interface graph. The considered list keeps an
                // interface reached by two paths from being queued twice.
                var propertyInfos = new List<PropertyInfo>();

                var considered = new List<Type>();
                var queue = new Queue<Type>();
                considered.Add(type);
                queue.Enqueue(type);
                while (queue.Count > 0)
                {
                    var subType = queue.Dequeue();
                    foreach (var subInterface in subType.GetInterfaces())
                    {
                        if (considered.Contains(subInterface))
                        {
                            continue;
                        }

                        considered.Add(subInterface);
                        queue.Enqueue(subInterface);
                    }

                    var propertyInfos1 = subType.GetProperties(BindingFlags.FlattenHierarchy
                        | BindingFlags.Public | BindingFlags.Instance);

                    var newPropertyInfos = from x in propertyInfos1
                                           where !propertyInfos.Contains(x)
                                           select x;

                    // Inserting at index 0 places each later-visited interface's properties before
                    // those already collected, and properties already in the list are not added
                    // again.
                    propertyInfos.InsertRange(0, newPropertyInfos);
                }

                return propertyInfos.ToArray();
            }

            // For classes and structs, inherited public instance properties are already included.
            return type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
        }
    }
}
