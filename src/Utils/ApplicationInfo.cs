/*
 * Exposes read-only facts about the running application: assembly attributes, the assembly
 * version, the product version of a DLL stored beside the assembly, and the current user name.
 * Every value except the user name is computed on first access and kept in a static field, so
 * later reads return the same object. Each attribute getter reads element 0 of the attribute
 * array, so it needs that attribute to be declared on the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;

namespace Workstation.Utils
{
    public static class ApplicationInfo
    {
        /// <summary>
        /// Attribute lookups and the DLL path are resolved against the assembly that contains
        /// ApplicationInfo, not the entry assembly.
        /// </summary>
        private static  Assembly _assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// File looked up in the same directory as the assembly when FrameworkVersion is first
        /// read.
        /// </summary>
        private static string platformDLL = "MHOBJSRV_64.dll";

        private static AssemblyTitleAttribute _title = null;
        public static AssemblyTitleAttribute TitleInfo
        {
            get
            {
                // The null-coalescing assignment caches the attribute without a lock, so two
                // threads reading it first may both do the lookup but end with equal values.
                return _title ?? (_title = (AssemblyTitleAttribute)_assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false)[0]);
            }
        }

        private static AssemblyProductAttribute _product = null;
        public static AssemblyProductAttribute ProductInfo
        {
            get
            {
                return _product ?? (_product = (AssemblyProductAttribute)_assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]);
            }
        }

        private static AssemblyCopyrightAttribute _copyright = null;
        public static AssemblyCopyrightAttribute CopyrightInfo
        {
            get
            {
                return _copyright ?? (_copyright = (AssemblyCopyrightAttribute)_assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]);
            }
        }

        private static AssemblyCompanyAttribute _company = null;
        public static AssemblyCompanyAttribute CompanyInfo
        {
            get
            {
                return _company ?? (_company = (AssemblyCompanyAttribute)_assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]);
            }
        }

        private static AssemblyDescriptionAttribute _description = null;
        public static AssemblyDescriptionAttribute DescriptionInfo
        {
            get
            {
                return _description ?? (_description = (AssemblyDescriptionAttribute)_assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)[0]);
            }
        }

        private static Version _applicationVersion = null;
        public static Version ApplicationVersion
        {
            // Cached from the version number AssemblyHelpers.GetVersion reports for its assembly,
            // not from a file or product version.
            get { return _applicationVersion ?? (_applicationVersion = AssemblyHelpers.GetInstance().GetVersion()); }
        }

        private static string _frameworkVersion = null;
        public static string FrameworkVersion
        {
            get { return _frameworkVersion ?? (_frameworkVersion = GetFrameworkVersion()); }
        }

        /// <summary>
        /// Returns the free-form ProductVersion text from the DLL's version resource, which can
        /// differ from its numeric file version.
        /// </summary>
        private static string GetFrameworkVersion()
        {
            string version = "0.0.0.0";

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(
                                        Path.Combine(Path.GetDirectoryName(_assembly.Location), platformDLL));
            if (versionInfo == null)
            {
                return version;
            }

            return versionInfo.ProductVersion;
        }

        public static string CurrentUser
        {
            get
            {
                try
                {
                    return WindowsIdentity.GetCurrent().Name;
                }
                catch (Exception e)
                {
                    return Environment.UserName;
                }
            }
        }
    }
}
