/*
 * File on local disk exposed through the object contracts: existence, last-opened time, location
 * and directory, with FileStream-returning OpenRead and OpenWrite and a Refresh method.
 */
using System;
using System.IO;
namespace Workstation.Model.Domain.Local
{
    public interface ILocalFileInfo : IDossierObject, IWorkstationObject, ISortableObject
    {
        bool Exists { get; }

        DateTime LastOpened { get; }

        string Location { get; }

        DirectoryInfo Directory { get; }

        FileStream OpenRead();

        FileStream OpenWrite();

        void Refresh();
    }
}
