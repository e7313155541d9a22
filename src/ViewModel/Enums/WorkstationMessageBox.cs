/*
 * Button sets and results for message boxes; the first values match WPF's MessageBoxButton and
 * MessageBoxResult numbers.
 */
namespace Workstation.ViewModel.Enums
{
    public enum WorkstationMessageBoxButton
    {
        OK,
        OKCancel,

        /// <summary>
        /// Explicit 3 leaves 2 unused, as in WPF, where YesNoCancel is 3 and YesNo is 4.
        /// </summary>
        YesNoCancel = 3,

        YesNo,

        SwitchMaintenanceMode,

        SaveAndSendCancel,

        OpenCancel,

        RemoveCancel,

        SaveAsDiscardCancel,

        DiscardCancel,

        OKCaptioned,

        CloseWithoutSavingCancel,

        ProceedCancel,

        SkipStop,

        SkipCancel,

        OkCancelSkip,

        ExitOperation,

        None
    }

    public enum WorkstationMessageBoxResult
    {
        None,
        OK,
        Cancel,
        /// <summary>
        /// Yes = 6 matches WPF's MessageBoxResult; the custom results then run from KeepLoggedOut
        /// (8) to Stop (18).
        /// </summary>
        Yes = 6,
        No,
        KeepLoggedOut,
        EnterMaintenanceMode,
        SaveAndSend,
        Open,
        Remove,
        SaveAs,
        Discard,
        CloseWithoutSaving,
        Proceed,

        Skip,
        Stop
    }
}
