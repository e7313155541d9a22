using Workstation.ViewModel.Enums;

namespace Workstation.View.Extensions
{
   public static class MessageBoxButtonExtensions
    {
        /// <summary>
        /// Used to automatically select the YES/OK option from the MsgBoxBtn in a Seeded Prompt.
        /// </summary>
        /// <param name="msgboxButton"></param>
        /// <returns></returns>
        public static WorkstationMessageBoxResult AutoPickResult(this WorkstationMessageBoxButton msgboxButton)
        {
            // Picks the affirmative answer: OK for OK-type button sets and Yes for Yes-type sets.
            // None, or any value not listed, gives None, so no answer is chosen.
            switch (msgboxButton)
            {
                case WorkstationMessageBoxButton.OK:
                case WorkstationMessageBoxButton.OKCancel:
                return WorkstationMessageBoxResult.OK;
                case WorkstationMessageBoxButton.YesNoCancel:
                case WorkstationMessageBoxButton.YesNo:
                return WorkstationMessageBoxResult.Yes;
                case WorkstationMessageBoxButton.None:
                default:
                return WorkstationMessageBoxResult.None;
            }
        }
    }
}
