/*
 * Sort keys for browsing views, with labels in Description attributes; None is 0 and so the
 * default. Ascend (14) and Descend (15) are directions mixed into the same list as the keys.
 */
using System.ComponentModel;

namespace Workstation.ViewModel.Enums
{
    public enum SortBy
    {
        [Description("None")]
        None,
        [Description("Name")]
        ByName,
        [Description("Type")] 
        ByKind,
        /// <summary>
        /// Label Date Viewed, while ArrangeBy's member of the same name shows Last Opened.
        /// </summary>
        [Description("Date Viewed")]
        ByDateLastOpened,
        [Description("Date Modified")]
        ByDateModified,
        [Description("Date Created")]
        ByDateCreated,
        /// <summary>
        /// Labels differ from names here and below: ByDateShared shows Date Added, ByProject shows
        /// Application, and ByServer shows Environment.
        /// </summary>
        [Description("Date Added")]
        ByDateShared,
        [Description("Application")]
        ByProject,
        [Description("Environment")]
        ByServer,
        [Description("Owner")]
        ByOwner,
        [Description("Server Status")]
        ByServerStatus,
        [Description("Connection Status")]
        ByConnectionStatus,
        [Description("Node")] 
        ByNode,
        [Description("Port")]
        ByPort,
        [Description("Ascend")]
        Ascend,
        [Description("Descend")]
        Descend,
        [Description("Certified")]
        Certified,
        [Description("Service Name")]
        ByServiceName,
        [Description("Expiration Date")]
        ByExpirationDate,
        [Description("-")]
        Reserved,
        [Description("N/A")]
        NotApplicable,
    }
}
