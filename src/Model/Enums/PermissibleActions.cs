/*
 * Action codes numbered 0 to 20 with no gaps, from Save to ManageSecurityRole; they are plain
 * values, not flags, so several actions cannot be combined with OR.
 */
namespace Workstation.Model.Enums
{
	public enum PermissibleActions
	{
		Save = 0,
		SaveAs = 1,
		Open = 2,
		OpenInPauseMode = 3,
		ManageEnvironment = 4,
		MonitorEnvironment = 5,
		EditVLDB = 6,
		ConfigPA = 7,
		Certify = 8,
		CreateNewDossierInFolder = 9,
		EditDossier = 10,
		CreateDataset = 11,
		CreateApplication = 12,
		CreateUserOrGroup = 13,
		ConfigureGoverning = 14,
		ConfigureProjectDataEngine = 15,
		ManageUserAndGroup = 16,
		EditHyperCard = 17,
		ViewHyperCard = 18,
		CreateSecurityRole = 19,
		ManageSecurityRole = 20
	}
}
