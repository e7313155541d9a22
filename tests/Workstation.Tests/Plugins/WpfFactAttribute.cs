using System;
using Xunit;

namespace Workstation.Tests.Plugins
{
    /// <summary>A fact whose path loads WPF types (PresentationCore, PresentationFramework), which Mono cannot load.</summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = "Loads WPF types, which Mono cannot load: runs on Windows only";
            }
        }
    }
}
