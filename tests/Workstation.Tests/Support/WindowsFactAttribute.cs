using System;
using Xunit;

namespace Workstation.Tests.Support
{
    /// <summary>A test of a part that runs on Windows only (on x86-64 where the local store's native part is needed).</summary>
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute(string whyWindowsOnly, bool needsX64 = false)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || (needsX64 && !Environment.Is64BitProcess))
            {
                Skip = whyWindowsOnly;
            }
        }
    }
}
