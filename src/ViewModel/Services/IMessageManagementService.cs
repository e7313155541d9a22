/*
 * Declares how callers ask, per MessageCategory, whether a message may or should be skipped, and
 * how they record that choice.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    public interface IMessageManagementService
    {
        bool CanEscapeMessageNextTime(MessageCategory msgCategory);

        void EscapeMessageNextTime(MessageCategory msgCategory, bool shouldHideNextTime = true);

        bool ShouldEscapeMessage(MessageCategory msgCategory);
    }
}
