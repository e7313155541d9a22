using System;

namespace Workstation.Model.Enums
{
    /// <summary>
    /// Enum defines HTTP media types (MimeTypes) used by browser to request output of the report instance.
    /// </summary>
    [Flags]
    public enum ViewMedia : long
    {

        /// <summary>
        /// ViewMedia value for no data for media.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// ViewMedia value for Analysis Report format (power user)
        /// </summary>
        Analysis = 0x60000000,

        /// <summary>
        /// ViewMedia value for HTML for browsers that support HTML 5
        /// </summary>
        HTML5 = 0x70000000,

        /// <summary>
        /// ViewMedia mask value of all defined view media enums.
        /// </summary>
        DefaultMask = 0xF8000000,

        /// <summary>
        /// ViewMedia value to use model data in the report instance.
        /// </summary>
        DssXmlViewMediaAvailableServeAsModel = 0x10000
    }
}
