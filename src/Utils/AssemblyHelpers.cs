using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;

namespace Workstation.Utils
{
    public class AssemblyHelpers : IAssemblyHelpers
    {
        private static readonly AssemblyHelpers _instance = new AssemblyHelpers();

        private static bool? _runningForUnitTest= null;

        private AssemblyHelpers() {}

        public static AssemblyHelpers GetInstance()
        {
            return _instance;
        }

        public static bool IsRunningForUnitTest {
            get {
                if (!_runningForUnitTest.HasValue)
                {
                    _runningForUnitTest = IsUnitTest();
                }
                return _runningForUnitTest == true;
            }
        }

        private static bool IsUnitTest()
        {
            return Application.Current == null;
        }

        public bool IsDebugging()
        {
#if DEBUG
            return true;
#else
            return false;
#endif
        }

        public string GetAssemblyDirectory()
        {
            return AssemblyUtilities.AssemblyDirectory;
        }

        public ManifestResourceInfo GetManifestResourceInfo(string resourceName)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceInfo(resourceName);
        }

        public bool ResourceExists(string resourcePath)
        {
            return GetResourcePaths(Assembly.GetExecutingAssembly()).Contains(resourcePath?.ToLower());
        }

        private static IEnumerable<object> GetResourcePaths(Assembly assembly)
        {
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            string resourceName = assembly.GetName().Name + ".g";
            var resourceManager = new ResourceManager(resourceName, assembly);

            try
            {
                var resourceSet = resourceManager.GetResourceSet(cultureInfo, true, true);

                foreach (DictionaryEntry resource in resourceSet)
                {
                    yield return resource.Key;
                }
            }
            finally
            {
                resourceManager.ReleaseAllResources();
            }
        }

        public static IEnumerable<string> GetTranslationResources()
        {
            return GetResourcePaths(Assembly.GetExecutingAssembly()).Cast<string>().Where(f => f.StartsWith("i18N/Assets/", StringComparison.OrdinalIgnoreCase));
        }

        public Stream GetManifestResourceStream(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        public Version GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
