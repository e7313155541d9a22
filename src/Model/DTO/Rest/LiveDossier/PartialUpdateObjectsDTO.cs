/*
 * One entry of a partial update, holding its Id.
 */
namespace Workstation.Model.DTO.Rest.LiveDossier
{
    public class PartialUpdateObjectsDTO
    {
        public string Id { get; set; }
    }
}
