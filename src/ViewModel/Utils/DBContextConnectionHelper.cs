using System;
using System.Reflection;
using Workstation.Model.Domain.Local;

namespace Workstation.ViewModel.Utils
{
    /// <summary>
    /// Chooses the folder for the local database: a company-named subfolder of
    /// LocalApplicationData, falling back to the bare folder.
    /// </summary>
    public static class DBContextConnectionHelper
    {
        private static readonly string USERDATADIR = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private const string SEPARATOR = @"\";

        /// <summary>
        /// get the connection path
        /// </summary>
        public static string GetConnectionStringPath(ILocalFileInfo fileInfo = null)
        {
            return FindValidDirectory(fileInfo);
        }
        
        /// <summary>
        /// find the final directory for the database file
        /// </summary>
        private static string FindValidDirectory(ILocalFileInfo filePath)
        {
            // Throws if the executing assembly has no AssemblyCompany attribute.
            AssemblyCompanyAttribute assembly = (AssemblyCompanyAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0];
            // Spaces become underscores and dots are removed, so "A B.C" gives "\A_BC".
            var appCompany = SEPARATOR + assembly.Company.Replace(" ", "_").Replace(".", string.Empty);
            var localAppData = USERDATADIR + appCompany;

            if (filePath == null)
            {
                // A file inside the company folder, so the folder itself is checked and created.
                filePath = new LocalFileInfo(localAppData + SEPARATOR);
            }

            // Checks the directory of the given file, but the company folder is returned even when
            // a caller supplies a different file.
            if (filePath.Directory.Exists)
            { return localAppData.ToString(); }

            if (CreateDirectory(filePath))
            { return localAppData.ToString(); }

            // Used when the folder cannot be created, so the database still gets a writable
            // location.
            return USERDATADIR;
        }
        
        /// <summary>
        /// creates the directory of the DB file
        /// </summary>
        /// <returns>true if created correctly</returns>
        private static bool CreateDirectory(ILocalFileInfo localFile)
        {
            // Any creation failure, such as access denied, is reported as false so the caller can
            // fall back.
            try
            {
                localFile.Directory.Create();
                return true;
            }
            catch (Exception)
            { return false; }  
        }
    }
}
