namespace Workstation.Model.DTO.Rest.LiveDossier
{
    /// <summary>
    /// DTO for Manipulation result body
    /// </summary>
    public class ManipulationResult
    {
        /// <summary>
        /// Target dossier with current paretn properties
        /// </summary>
        public DossierInstanceDTO TargetDossier { get; set; }

        /// <summary>
        /// Manipulation result data with different cases
        /// </summary>
        public IJsonDataDTO ResultData { get; set; }
    }
}
