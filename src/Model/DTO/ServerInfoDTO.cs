/*
 * Holds a server's name and port, and the list of its projects.
 */
using System.Collections.Generic;

namespace Workstation.Model.DTO
{
    public class ServerInfoDTO
    {
        private List<ProjectDTO> _projects;

        /// <summary>
        /// The list is created empty on read, so Projects never returns null, even after being set
        /// to null.
        /// </summary>
        public List<ProjectDTO> Projects { get { return _projects ?? (_projects = new List<ProjectDTO>()); }
                                           set { _projects = value;}}

        public string Name { get; set; }
        
        public int Port { get; set; }
    }
}
