/*
 * Builds the request body describing edits to a security role's name, description and privileges.
 * Each requested change becomes one operation object, always emitted in the order name,
 * description, added privileges, removed privileges. The operations are wrapped as
 * {"value":[...]}. Calling it with nothing to change throws instead of producing an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Workstation.Utils;
using static Workstation.Utils.Constants;
namespace Workstation.Model.DTO.UserManagement
{
    public class SecurityRoleInfoChangesDTO
    {
        /// <summary>
        /// Operation names placed in the "op" field of each entry.
        /// </summary>
        private const string OP_ADD = "addElement";
        private const string OP_REMOVE = "removeElement";
        private const string OP_REPLACE = "replace";

        /// <summary>
        /// Paths placed in the "path" field; both privilege operations share one path.
        /// </summary>
        private const string PATH_NAME = "/name";
        private const string PATH_DESCRIPTION = "/description";
        private const string PATH_PRIVILEGES = "/privileges";

        /// <summary>
        /// Null means unchanged; an empty string is still sent as a replacement.
        /// </summary>
        public string UpdatedName { get; set; }

        public string UpdatedDescription { get; set; }

        /// <summary>
        /// Left unchanged when IsEmpty reports no items.
        /// </summary>
        public IEnumerable<PrivilegeDTO> AddedPrivileges { get; set; }

        public IEnumerable<PrivilegeDTO> RemovedPrivileges { get; set; }

        // Example:
        // [{
        //    "op": "replace",
        //    "path": "/name",
        //    "value": "EnviceServer"
        //  },
        //  {
        //    "op": "replace",
        //    "path": "/description",
        //    "value": "test privilege"
        //  },
        //  {
        //    "op": "addElement",
        //    "path": "/privileges",
        //    "value": [
        //      {
        //        "name": "Create Attribute",
        //        "acl": "1"
        //      }
        //    ]
        //  },
        //  {
        //    "op": "removeElement",
        //    "path": "/privileges",
        //    "value": [
        //      {
        //        "name": "Browse Archive Folder",
        //        "acl": "256"
        //      }
        //    ]
        //  }
        // ]
        public string GenerateChangesJson() 
        {
            // Throws ArgumentException when no name, description or privilege change has been set.
            if (UpdatedName == null && UpdatedDescription == null && AddedPrivileges.IsEmpty() &&
                   RemovedPrivileges.IsEmpty())
            {
                throw new ArgumentException(INVALID_VALUE_PROVIDED);
            }

            var operations = new List<object>();
            
            if (UpdatedName != null) 
            {
                // Anonymous object property names become the JSON keys op, path and value.
                operations.Add(new
                               {
                                   op = OP_REPLACE,
                                   path = PATH_NAME,
                                   value = UpdatedName
                               }
                );
            }

            if (UpdatedDescription != null) 
            {
                operations.Add(new
                               {
                                   op = OP_REPLACE,
                                   path = PATH_DESCRIPTION,
                                   value = UpdatedDescription
                               }
                );
            }

            if (!AddedPrivileges.IsEmpty()) 
            {
                // Each privilege is sent as its name plus its numeric Id as a string acl, e.g. an
                // Id of value 1 gives "acl":"1"; the projection runs during serialization.
                operations.Add(
                    new
                    {
                        op = OP_ADD,
                        path = PATH_PRIVILEGES,
                        value = AddedPrivileges.Select(p => new
                                                            {
                                                                name = p.Name,
                                                                acl = ((int) p.Id).ToString()
                                                            })
                    }
                    );
            }

            if (!RemovedPrivileges.IsEmpty()) 
            {
                // Same shape as the additions, with the remove operation name.
                operations.Add(
                                new { op = OP_REMOVE,
                                    path = PATH_PRIVILEGES,
                                    value = RemovedPrivileges.Select(p => new
                                                                            {
                                                                                name = p.Name,
                                                                                acl = ((int)p.Id).ToString()
                                                                            })
                                }
                    );
            }


            // For example, only UpdatedName "X" gives
            // {"value":[{"op":"replace","path":"/name","value":"X"}]}.
            return JsonConvert.SerializeObject(new { value = operations.ToArray() });
        }

    }
}
