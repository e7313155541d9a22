namespace Workstation.ViewModel.Enums
{
    /// <summary>
    /// Background jobs used during data import.
    /// </summary>
    public enum DataImportTasks
    {
        // There are 3 tasks - respectively getting files list from Evrelor web,
        // importing some files from Evrelor web, and getting current User's, Quata,Size.

        WebTask = 0,

        ImportFile = 1,

        GetCubeQuotaOfUser = 2
    }
}
