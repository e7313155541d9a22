/*
 * Settings for a system save-file dialog, plus the callback that receives the chosen file as a Uri
 * through Execute.
 */
using System;

namespace Workstation.View.Services
{
    public class CreateSystemSaveFileDialogMessage : WindowMessageCallBackBase, ISystemFileDialogMessage
    {
        /// <summary>
        /// Defaults: CheckPathExists and OverwritePrompt start true, and every string,
        /// InitialDirectory included, starts empty, so only OnCanceled stays null.
        /// </summary>
        public CreateSystemSaveFileDialogMessage(Action<Uri> callback) : base(callback)
        {
            DefaultExt = string.Empty;
            CheckPathExists = true;
            OverwritePrompt = true;
            FileName = string.Empty;
            Filter = string.Empty;
            Title = string.Empty;
            InitialDirectory = string.Empty;
        }


        public string ParentWindowId { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultExt { get; set; }
        public bool CheckPathExists { get; set; }

        public bool OverwritePrompt { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }

        public string Title { get; set; }
        public Action OnCanceled { get; set; }

        public void Execute(Uri fileName)
        {
            Execute(new object[] { fileName });
        }
    }
}
