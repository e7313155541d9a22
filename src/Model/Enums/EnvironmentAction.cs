/*
 * Environment actions numbered 0 to 5, from Add to ChangeProjectSelection.
 */
namespace Workstation.Model.Enums
{
	public enum EnvironmentAction
	{
        Add = 0,
        Delete = 1,
        Update = 2,
        Connect = 3,
        Disconnect = 4,
        ChangeProjectSelection = 5
	}
}
