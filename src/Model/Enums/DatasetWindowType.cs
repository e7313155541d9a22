/*
 * Kinds of dataset window numbered 0 to 3: import, edit, refresh and schedule.
 */
namespace Workstation.Model.Enums
{
    public enum DatasetWindowType
    {
        ImportDatasetWindow = 0,
        EditDatasetWindow = 1,
        RefreshDatasetWindow = 2,
        ScheduleDatasetWindow = 3
    }
}
