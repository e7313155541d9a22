/*
 * Selectable tabs from PropertyTab (0) through PrivilegesTab (16); values are implicit, so
 * declaration order sets each number.
 */
namespace Workstation.ViewModel.Enums
{
    public enum TabControlSelection
    {
        PropertyTab,

        SecurityTab,

        RelatedContentTab,

        ActivityTab,

        CacheManagementTab,

        DatasetStorageQuotaTab,

        VLDBTab,

        UserActivityTab,

        AddinTab,

        PlatformAnalyticsTab,

        PluginTab,

        GeneralTab,

        MembershipTab,

        MembersTab,

        ApplicationAccessAndRolesTab,

        MoreInfoTab,

        PrivilegesTab
    }
}
