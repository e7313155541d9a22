/*
 * Grouping choices for browsing views, with display labels in System.ComponentModel Description
 * attributes.
 */
using System.ComponentModel;

namespace Workstation.ViewModel.Enums
{
    public enum ArrangeBy
    {
        /// <summary>
        /// First member, so default(ArrangeBy) is ByEnvironmentType, not None; its label Type is
        /// shared with ByKind, so a label maps back to two members.
        /// </summary>
        [Description("Type")]
        ByEnvironmentType,
        [Description("None")]
        None,
        [Description("Name")]
        ByName,
        [Description("Type")] 
        ByKind,
        /// <summary>
        /// Label Last Opened differs from SortBy.ByDateLastOpened, which shows Date Viewed.
        /// </summary>
        [Description("Last Opened")] 
        ByDateLastOpened,
        [Description("Date Modified")]
        ByDateModified,
        [Description("Date Created")]
        ByDateCreated,
        [Description("Owner")]
        ByOwner,
        [Description("Application")]
        ByProject,
        [Description("Environment")]
        ByEnvironment,
        [Description("-")]
        Reserved,
        [Description("N/A")] 
        NotApplicable
    }
}
