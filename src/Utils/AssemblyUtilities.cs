/*
 * Resolves the directory and simple name of the assembly containing this code, computing each once
 * on first read and caching it in a static field for later reads.
 */
using System;
using System.IO;
using System.Reflection;

namespace Workstation.Utils
{
    public static class AssemblyUtilities
    {
        private static string _assemblyDirectory;

        public static String AssemblyDirectory
        {
            get { return _assemblyDirectory ?? (_assemblyDirectory = GetAssemblyDictionary()); }
        }

        private static String GetAssemblyDictionary()
        {
            // CodeBase gives the location as a URI; unescaping its path restores characters such
            // as spaces before the file name is stripped.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        private static string _assemblyName;

        public static String AssemblyName
        {
            get { return _assemblyName ?? (_assemblyName = GetAssemblyName()); }
        }

        private static String GetAssemblyName()
        {
            // FullName starts with the simple name followed by a comma, so the first part of the
            // split is that name.
            return Assembly.GetExecutingAssembly().FullName.Split(',')[0];
        }
    }
}
