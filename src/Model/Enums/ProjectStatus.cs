/*
 * Project states: negative values cover offline, pending and error states and Active is 0;
 * ExecIdle, MetadataIdle and WarehouseIdle all equal 1, and FullIdle 7 is 1 + 2 + 4 without a
 * Flags attribute.
 */
namespace Workstation.Model.Enums
{
	public enum ProjectStatus
	{
		Offline = -1,
		OfflinePending = -2,
		ErrorState = -3,
		OnlinePending = -4,
		Active = 0,
		ExecIdle = 1,
		RequestIdle = 2,
		MetadataIdle = 1,
		WarehouseIdle = 1,
		WHExecIdle = 4,
		FullIdle = 7
	}
}
