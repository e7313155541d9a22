/*
 * Two dossier actions: DownloadEvrelorFile (0) and SendToLibraries (1).
 */
namespace Workstation.Model.Enums
{
	public enum DossierActionType
	{
		DownloadEvrelorFile = 0,
		SendToLibraries = 1,
	}
}
