/*
 * Lists the menu item icon choices. Unset is the first member, so it is the enum's default value.
 */
namespace Workstation.ViewModel.Services.Menu
{
    public enum MenuIcon
    {
        Unset,
        NewChart,
        NewDataset,
        NewDossier,
        NewGrid,
        SwitchEnvironment,
        NewFolder,
        StartCloud,
        StopCloud,
        RestartCloud,
        TerminateCloud,
        Certify,
        Decertify,
        NewHyperCard,
        Plugin,
        HyperCard,
        AddScript
    }
}
