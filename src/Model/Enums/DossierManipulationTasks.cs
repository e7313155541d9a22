/*
 * Dossier manipulation tasks numbered 0 to 7 in sequence.
 */
namespace Workstation.Model.Enums
{
	public enum DossierManipulationTasks
	{
		LiveManipulation = 0,
		WebTask = 1,
		GetRWEmbeddedImage = 2,
		ImportImage = 3,
		DocRefresh = 4,
		ApplyPrompts = 5,
		RePrompt = 6,
        ACKPrompt = 7
	}
}
