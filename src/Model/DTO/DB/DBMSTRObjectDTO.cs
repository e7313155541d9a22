/*
 * Wraps an EVRELORObjectDTO with project, environment and last-update fields, plus a link to a
 * DBProjectDTO. ObjectId and the wrapped object's Id are kept in step both ways: setting ObjectId
 * updates an attached object, and attaching one adopts its Id or fills a null Id from ObjectId.
 * The getter never creates an object, so it returns null until one is assigned.
 */
using System;
using Workstation.Model.DTO;

namespace Workstation.Model.DTO.DB
{
    public class DBMSTRObjectDTO
    {
        EVRELORObjectDTO _evrelorObjectDTO;
        private DBProjectDTO temp;

        private string _objectId = string.Empty;
        /// <summary>
        /// Starts at construction time on the local clock until it is set.
        /// </summary>
        private DateTime _dateLastUpdated = DateTime.Now;

        /// <summary>
        /// For serialization of C# objects.
        /// </summary>
        public DBMSTRObjectDTO() { }

        public DBMSTRObjectDTO(EVRELORObjectDTO dto)
        {
            EVRELORObjectDTO = dto;
        }

        public string ObjectId
        {
            get
            {
                return _objectId;
            }
            set
            {
                _objectId = value;
                if (_evrelorObjectDTO != null)
                {
                    _evrelorObjectDTO.Id = value;
                }
            }
        }

        public string ProjectId { get; set; }

        public int EnvironmentId { get; set; }

        public EVRELORObjectDTO EVRELORObjectDTO
        {
            get
            {
                return _evrelorObjectDTO;
            }
            set
            {
                if (value != null)
                {
                    // A non-null Id replaces ObjectId. A null Id is filled in instead: with
                    // ObjectId "X" and an incoming null, the object's Id becomes "X".
                    if (value.Id != null)
                    {
                        _objectId = value.Id;
                    }
                    else
                    {
                        value.Id = _objectId;
                    }
                }
                _evrelorObjectDTO = value;
            }
        }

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

        /// <summary>
        /// This is a plain pass-through to its backing field, and it is null until assigned.
        /// ProjectId is a separate property and is not updated from it.
        /// </summary>
        public virtual DBProjectDTO DBProjectDTO
        {
            get
            {
                return temp;
            }
            set
            {
                temp = value;
            }
        }
    }
}
