/*
 * Interface for assembly queries: whether debugging, the assembly's directory and version, and
 * embedded manifest resource info and streams looked up by name.
 */
using System;
using System.IO;
using System.Reflection;

namespace Workstation.Utils
{
    public interface IAssemblyHelpers
    {
        bool IsDebugging();

        String GetAssemblyDirectory();

        ManifestResourceInfo GetManifestResourceInfo(String resourceName);

        Stream GetManifestResourceStream(String name);

        Version GetVersion();
    }
}
