/*
 * Work mode status: None, the zero default, or Refresh.
 */
namespace Workstation.ViewModel.Enums
{
    public enum  WorkModeStatus
    {
        None,

        Refresh
    }
}
