/*
 * Service actions: Default 0, which an unset field holds, Start 1 and Stop 2.
 */
namespace Workstation.Model.Enums
{
	public enum ServiceAction
	{
        Default = 0,
        Start = 1,
        Stop = 2
	}
}
