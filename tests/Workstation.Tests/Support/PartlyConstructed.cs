using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Workstation.Tests.Support
{
    /// <summary>
    /// A view model made by its own constructor, for those whose constructor ends by making a member of a WPF type (the
    /// environment selector holds a WPF Visibility): Mono can't load that type, so there the constructor stops at it,
    /// after it has set the services the job uses; where WPF loads, it runs through.
    /// </summary>
    internal static class PartlyConstructed
    {
        public static T New<T>(params object[] arguments)
        {
            var instance = (T)FormatterServices.GetUninitializedObject(typeof(T));
            try
            {
                typeof(T).GetConstructors().Single(c => c.GetParameters().Length == arguments.Length).Invoke(instance, arguments);
            }
            catch (TargetInvocationException e) when (IsWpfTypeLoad(e.InnerException))
            {
            }
            return instance;
        }

        private static bool IsWpfTypeLoad(Exception e) =>
            e is TypeLoadException || e is FileNotFoundException || (e is TypeInitializationException && IsWpfTypeLoad(e.InnerException));
    }
}
