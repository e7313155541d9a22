/*
 * Cloud environment actions numbered 0 to 5, from SignIn to Terminate.
 */
namespace Workstation.Model.Enums
{
	public enum CloudEnvironmentAction
	{
		SignIn = 0,
		SignOut = 1,
		Start = 2,
		Restart = 3,
		Stop = 4,
		Terminate = 5,
	}
}
