/*
 * An object DTO that also serves as an IOwner. Its Id and Name default to empty strings.
 */
namespace Workstation.Model.DTO
{
    public class RecipientDTO : EVRELORObjectDTO, IOwner
    {
        public RecipientDTO(string Id = "", string Name = "")
        {
            this.Id = Id;
            this.Name = Name;
        }
    }
}
