/*
 * A folder object whose Type always reads as Folder, while its Subtype defaults to Folder and can
 * be set at construction or later.
 */
using Workstation.Utils;

namespace Workstation.Model.DTO
{
    public class FolderDTO : EVRELORObjectDTO, IContainerDTO
    {
        private ObjectSubtype _objectSubtype;

        public FolderDTO(ObjectSubtype objectSubtype = ObjectSubtype.Folder)
        {
            _objectSubtype = objectSubtype;
        }

        /// <summary>
        /// A set still reaches the inherited setter, but it has no effect here, because this getter
        /// always returns Folder.
        /// </summary>
        public override ObjectType Type { get { return ObjectType.Folder; } }

        public override ObjectSubtype Subtype { get { return _objectSubtype; }
            set { _objectSubtype = value; } }
    }
}
