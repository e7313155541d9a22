using System;

namespace Workstation.View.Services
{
    /// <summary>
    /// Flags; combine the options with bitwise OR, for example FileNameVisible | FoldersOnly is
    /// 0x0C.
    /// </summary>
    [Flags]
    public enum SaveFileDialogOptions
    {
        Borderless     = 0x00000001,
        SaveToLocalVisible  = 0x00000002,
        FileNameVisible     = 0x00000004,
        FoldersOnly       = 0x00000008,
        SmartModeVisible    = 0x00000010,
        CertifyVisible      = 0x00000020
    }

    /// <summary>
    /// Requests sent to a window; the numbers do not follow declaration order.
    /// </summary>
    public enum WindowActions
    {
        /// <summary>
        /// Close the main window and exit the program.
        /// </summary>
        Close = 0,

        /// <summary>
        /// Cancel or close the current open window.  If Main window, just hide the window.  Do not exit the program.
        /// </summary>
        Cancel = 1,

        /// <summary>
        /// Send the window to the task bar.
        /// </summary>
        Minimize = 2,

        /// <summary>
        /// Show in a resizable open window.
        /// </summary>
        NormalSize = 3,

        /// <summary>
        /// Maximize in full screen.
        /// </summary>
        Maximize = 4,

        /// <summary>
        /// Toggle between NormalSize and Maximize.  If Normal, maximize it.  
        /// If Maximized, size it to Normal.
        /// </summary>
        Zoom = 5,

        /// <summary>
        /// Bring to the front, but don't make it active or change the WindowState.
        /// Use Focus to Activate the window.
        /// </summary>
        Show = 7,

        /// <summary>
        /// Hide the Window.
        /// </summary>
        Hide = 8,

        /// <summary>
        /// Activate the window, bring it to the front, make the title bar active.
        /// </summary>
        Focus = 6,

        /// <summary>
        /// Display a spin wheel busy indicator.
        /// </summary>
        ShowBusy = 9,

        /// <summary>
        /// Hide the busy indicator.
        /// </summary>
        HideBusy = 10,

        /// <summary>
        /// Disable the Close
        /// </summary>
        DisableClose = 11,

        /// <summary>
        /// Enable the Close
        /// </summary>
        EnableClose = 12,

        /// <summary>
        /// Do nothing.
        /// </summary>
        None = -1,

    }
}
