/*
 * Wraps an EnvironmentDTO with its numeric id and keeps EnvironmentId and the wrapped Id in step.
 * Setting EnvironmentId updates an attached DTO. Attaching a DTO either adopts its Id or stamps
 * the stored id onto it, and unlike the binary wrapper, the getter may return null.
 */
using Workstation.Model.DTO;

namespace Workstation.Model.DTO.DB
{
    public class DBEnvironmentDTO
    {
        private int _environmentId;
        private EnvironmentDTO _environmentDTO;

        public DBEnvironmentDTO() { }

        public DBEnvironmentDTO(EnvironmentDTO dto)
        {
            EnvironmentDTO = dto;
        }

        public int EnvironmentId
        {
            get
            {
                return _environmentId;
            }
            set
            {
                _environmentId = value;
                if (_environmentDTO != null)
                {
                    _environmentDTO.Id = value;
                }
            }
        }

        public EnvironmentDTO EnvironmentDTO
        {
            get
            {
                return _environmentDTO;
            }
            set
            {
                if (value != null)
                {
                    // Here 0 counts as unset. A nonzero Id overwrites EnvironmentId, while an Id
                    // of 0 receives the stored value: with a stored 5 and an incoming 0, the DTO's
                    // Id becomes 5.
                    if (value.Id != 0)
                    {
                        _environmentId = value.Id;
                    }
                    else
                    {
                        value.Id = _environmentId;
                    }
                }
                _environmentDTO = value;
            }
        }
    }
}
