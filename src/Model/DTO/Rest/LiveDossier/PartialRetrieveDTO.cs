/*
 * Lists the node keys for partial retrieval.
 */
namespace Workstation.Model.DTO.Rest.LiveDossier
{
    public class PartialRetrieveDTO
    {
        public string[] Nodes { get; set; }
    }
}
