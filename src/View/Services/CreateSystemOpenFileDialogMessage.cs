/*
 * Settings for a system open-file dialog, plus the callback that receives the picked file as a Uri
 * through Execute.
 */
using System;

namespace Workstation.View.Services
{
    public class CreateSystemOpenFileDialogMessage : WindowMessageCallBackBase, ISystemFileDialogMessage
    {
        /// <summary>
        /// Defaults: the path must exist but the file need not, and the strings start empty;
        /// InitialDirectory and OnCanceled stay null.
        /// </summary>
        public CreateSystemOpenFileDialogMessage(Action<Uri> callback) : base(callback)
        {
            DefaultExt = string.Empty;
            CheckPathExists = true;
            CheckFileExists = false;
            FileName = string.Empty;
            Filter = string.Empty;
            Title = string.Empty;
        }


        public string ParentWindowId { get; set; }

        public string DefaultExt { get; set; }
        public bool CheckPathExists { get; set; }

        public bool CheckFileExists { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        /// <summary>
        /// A separate hook from the callback; it stays null unless a caller assigns it.
        /// </summary>
        public Action OnCanceled { get; set; }

        public void Execute(Uri fileName)
        {
            Execute(new object[] { fileName });
        }
    }
}
