/*
 * Describes a system file dialog request: title, filter, default extension, initial directory,
 * file name and owner window id; Execute takes a file Uri, and OnCanceled is an Action.
 */
using System;

namespace Workstation.View.Services
{
    public interface ISystemFileDialogMessage
    {
        void Execute(Uri fileName);

        Action OnCanceled { get; set; }

        bool CheckPathExists { get; set; }

        string DefaultExt { get; set; }

        string FileName { get; set; }

        string Filter { get; set; }

        string InitialDirectory { get; set; }

        string ParentWindowId { get; set; }

        string Title { get; set; }
    }
}
