/*
 * Wraps a cloud environment DTO so it can be used as a workstation environment. Most values are
 * read from that DTO, or from its nested EnvironmentDTO, each time they are asked for. Name is
 * cached on first read. Setting EnvironmentState writes through to the DTO and calls
 * RaisePropertyChanged. Equals and GetHashCode both look only at the nested EnvironmentDTO, so two
 * wrappers around different cloud DTOs are equal when their EnvironmentDTO values are equal by
 * object.Equals.
 */
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Enums;
using System;
using System.Security;

namespace Workstation.Model.Domain.Cloud
{
    public class CloudEnvironment : NotifyPropertyChangedBase, IWorkstationEnvironment
    {
        private CloudEnvironmentDTO _cloudEnvDTO;

        private string _name;

        public CloudEnvironment(CloudEnvironmentDTO cloudEnvDTO)
        {
            // A null DTO is rejected here, so the members below can read _cloudEnvDTO without a
            // check. The nested EnvironmentDTO is not checked, yet Name, DateModified, DateCreated
            // and Status dereference it.
            if (cloudEnvDTO == null)
            {
                throw new ArgumentNullException("cloudEnvDTO");
            }

            _cloudEnvDTO = cloudEnvDTO;
        }

        /// <summary>
        ///     Gets the CloudEnvironment DTO object
        /// </summary>
        public CloudEnvironmentDTO CloudEnvironmentDTO
        {
            get
            {
                return _cloudEnvDTO;
            }
        }

        /// <summary>
        ///     Gets the Environment DTO object corresponding to the Cloud Environment
        /// </summary>
        public EnvironmentDTO EnvironmentDTO
        {
            get
            {
                return _cloudEnvDTO.EnvironmentDTO;
            }
        }

        public CloudEnvironmentState EnvironmentState
        {
            get
            {
                return _cloudEnvDTO.EnvironmentState;
            }

            set
            {
                // The state is stored on the wrapped DTO, so any other holder of the same DTO
                // instance sees the change.
                _cloudEnvDTO.EnvironmentState = value;
                RaisePropertyChanged("EnvironmentState");
            }
        }

        public DateTime AvailableTime
        {
            get
            {
                return _cloudEnvDTO.AvailableTime;
            }
        }

        public string Name
        {
            get
            {
                // The name is copied from EnvironmentDTO on the first read, and later renames on
                // that DTO are not picked up. A null name is not cached, so it is read again on
                // every access.
                return _name ?? (_name = this.EnvironmentDTO.EnvironmentName);
            }
        }

        public ObjectSubtype Subtype
        {
            get
            {
                return ObjectSubtype.Environment;
            }
        }

        public DateTime DateModified
        {
            get
            {
                return this.EnvironmentDTO.DateModified;
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return this.EnvironmentDTO.DateCreated;
            }
        }

        public IOwner Owner
        {
            get
            {
                // Each read builds a new UserDTO from an empty first argument and the DTO's Owner
                // value, so callers never share one owner instance.
                return new UserDTO(String.Empty, _cloudEnvDTO.Owner);
            }
        }

        public IWorkstationProject Project
        {
            get
            {
                return null;
            }
        }

        public String Id
        {
            get
            {
                // UniqueId returns this same string, so both identifiers follow the DTO's Id.
                return this._cloudEnvDTO.Id.ToString();
            }
        }

        public ClientObjectType WorkstationObjectType
        {
            get
            {
                return ClientObjectType.CloudEnvironment;
            }
        }

        public string UniqueId
        {
            get
            {
                return this.Id;
            }
        }

        public ConnectionStatus Status
        {
            get
            {
                // Connection status comes from the nested EnvironmentDTO and is independent of
                // EnvironmentState.
                return _cloudEnvDTO.EnvironmentDTO.Status;
            }
        }

        /// <summary>
        /// This value lives only on the wrapper and is never written to the DTO.
        /// </summary>
        public DateTime LastConnectionDate
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            var env = obj as CloudEnvironment;
            if (env == null)
            {
                return false;
            }

            // Equality depends only on the wrapped EnvironmentDTO, and GetHashCode hashes that same
            // DTO.
            if (!object.Equals(this.EnvironmentDTO, env.EnvironmentDTO))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The result is XORed with 2 and uses the same DTO that Equals compares, so equal objects
        /// hash alike. For example, a null DTO gives 2 ^ 1 = 3.
        /// </summary>
        public override int GetHashCode()
        {
            // A null DTO contributes 1.
            return 2 ^ (EnvironmentDTO == null ? 1 : EnvironmentDTO.GetHashCode());
        }
    }
}
