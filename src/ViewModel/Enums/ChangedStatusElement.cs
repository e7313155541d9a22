/*
 * Names which part of a view status changed, numbered explicitly from 0 (Reserved) to 9 (Refresh).
 */
namespace Workstation.ViewModel.Enums
{
    public enum ChangedStatusElement
    {
        Reserved = 0,

        ViewStyle = 1,

        ArrangeBy = 2,

        SortBy = 3,

        SmartFolder = 4,

        ParentBrowsingNode = 5,

        StatusInfo = 6,

        SearchBy = 7,

        MultipleUI = 8,

        Refresh = 9
    }
}
