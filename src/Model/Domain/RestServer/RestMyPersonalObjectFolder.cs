/*
 * Shows the personal objects folder under a fixed display name, whatever name its DTO carries.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Utils;

namespace Workstation.Model.Domain.RestServer
{
    public class RestMyPersonalObjectFolder : RestFolder
    {
        public RestMyPersonalObjectFolder(RestProject project, FolderDTO folderDTO) : base(project, folderDTO)
        {
        }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            get => _evrelorObjectDTO;
            // Unlike the base setter, this one leaves WorkstationObjectType as it is and raises no
            // Name change, since the name is constant. Passing the same reference does nothing,
            // and null throws.
            set
            {
                if (_evrelorObjectDTO == value)
                {
                    return;
                }

                if (value == null)
                {
                    throw new ArgumentNullException(nameof(EVRELORObjectDTO));
                }

                _evrelorObjectDTO = value;
                RaisePropertyChanged(nameof(EVRELORObjectDTO));
                RaisePropertyChanged(nameof(Description));
            }
        }

        public override string Name => Constants.MY_PERSONAL_OBJECTS_FOLDER;
    }
}
