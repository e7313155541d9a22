/*
 * Names one ancestor container by name, id and nesting level, built from JSON, from a workstation
 * object or from explicit values.
 */
using Workstation.Model.Domain;
using Workstation.Utils;

namespace Workstation.Model.DTO
{
    public class AncestorDTO : IContainerDTO
    {
        public AncestorDTO()
        {
        }

        /// <summary>
        /// Only Name and Id are copied, so Level stays 0.
        /// </summary>
        public AncestorDTO(IWorkstationObject obj)
        {
            Name = obj.Name;
            Id = obj.Id;
        }

        public AncestorDTO(string name, string id, int level)
        {
            Name = name;
            Id = id;
            Level = level;
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public int Level { get; set; }
    }
}
