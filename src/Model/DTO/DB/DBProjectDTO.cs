/*
 * Wraps a ProjectDTO with environment and last-update fields, and keeps ProjectId and the wrapped
 * DTO's Id in step. Setting ProjectId updates an attached DTO. Attaching a DTO adopts its non-null
 * Id or gives a null Id the stored ProjectId.
 */
using System;
using Workstation.Model.DTO;

namespace Workstation.Model.DTO.DB
{
    public class DBProjectDTO
    {
        private ProjectDTO _projectDTO;
        private string _projectId = string.Empty;
        private DateTime _dateLastUpdated = DateTime.Now;

        public DBProjectDTO() { }

        public DBProjectDTO(ProjectDTO dto)
        {
            ProjectDTO = dto;
        }

        public string ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                _projectId = value;
                if (_projectDTO != null)
                {
                    _projectDTO.Id = value;
                }
            }
        }

        public int EnvironmentId { get; set; }

        public ProjectDTO ProjectDTO
        {
            get
            {
                return _projectDTO;
            }
            set
            {
                if (value != null)
                {
                    // For example, with a stored ProjectId of "P1", a DTO with Id null leaves as
                    // Id "P1", while a DTO with Id "P2" changes ProjectId to "P2".
                    if (value.Id != null)
                    {
                        _projectId = value.Id;
                    }
                    else
                    {
                        value.Id = _projectId;
                    }
                }
                _projectDTO = value;
            }
        }

        /// <summary>
        /// This is the related environment record. EnvironmentId is a separate property and is not
        /// updated from it.
        /// </summary>
        public virtual DBEnvironmentDTO DBEnvironmentDTO { get; set; }

        public DateTime DateLastUpdated
        {
            get
            {
                return _dateLastUpdated;
            }
            set
            {
                _dateLastUpdated = value;
            }
        }
    }
}
