/*
 * Wraps a BinaryInfoDTO with project, environment and last-update fields, and keeps ObjectId and
 * the wrapped Id in step both ways. Setting ObjectId pushes the value into an existing wrapped
 * DTO. Assigning a DTO either adopts its Id or, when that Id is null, stamps the current ObjectId
 * onto it.
 */
using System;
using Workstation.Model.DTO;

namespace Workstation.Model.DTO.DB
{
    public class DBBinaryInfoDTO
    {
        protected BinaryInfoDTO _binaryInfoDTO;
        private string _objectId = string.Empty;
        /// <summary>
        /// Starts at construction time on the local clock until it is set.
        /// </summary>
        private DateTime _dateLastUpdated = DateTime.Now;

        public DBBinaryInfoDTO() { }

        public DBBinaryInfoDTO(BinaryInfoDTO dto)
        {
            BinaryInfoDTO = dto;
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
                if (_binaryInfoDTO != null)
                {
                    _binaryInfoDTO.Id = value;
                }
            }
        }

        public string ProjectId { get; set; }

        public int EnvironmentId { get; set; }

        public BinaryInfoDTO BinaryInfoDTO
        {
            get
            {
                // The DTO is created lazily on read, so this getter never returns null, and a new
                // DTO takes the current ObjectId.
                if (_binaryInfoDTO == null)
                {
                    _binaryInfoDTO = new BinaryInfoDTO();
                    _binaryInfoDTO.Id = _objectId;
                }

                return _binaryInfoDTO;
            }
            set
            {
                if (value != null)
                {
                    // A non-null incoming Id wins over the stored ObjectId. A null Id is filled
                    // from it: with ObjectId "A" and an incoming Id of null, the DTO ends with Id
                    // "A".
                    if (value.Id != null)
                    {
                        _objectId = value.Id;
                    }
                    else
                    {
                        value.Id = _objectId;
                    }
                }
                _binaryInfoDTO = value;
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
    }
}
