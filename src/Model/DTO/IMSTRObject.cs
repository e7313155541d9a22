/*
 * Settable metadata contract for a server object DTO: identity, names, created and modified times,
 * owner, ObjectType and ObjectSubtype codes, version, description, view media and a hidden flag.
 */
using System;
using Workstation.Model.Enums;
namespace Workstation.Model.DTO
{
    public interface IMSTRObject : IDTO
    {
        string Abbreviation { get; set; }
        string Name { get; set; }
        DateTime DateModified { get; set; }
        IOwner Owner { get; set; }
        string Id { get; set; }
        DateTime DateCreated { get; set; }
        ObjectType Type { get; set; }
        ObjectSubtype Subtype { get; set; }
        string Version { get; set; }
        string Description { get; set; }
        ViewMedia ViewMedia { get; set; }
        bool Hidden { get; set; }
    }
}
