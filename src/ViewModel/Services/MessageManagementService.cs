using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Keeps the user's "do not show again" choices per message category in the user settings.
    /// </summary>
    public class MessageManagementService : IMessageManagementService
    {
        private readonly ISettings _settings;

        public MessageManagementService(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Only the open-external-application query may be hidden; the default category never.
        /// </summary>
        public bool CanEscapeMessageNextTime(MessageCategory msgCategory)
        {
            return msgCategory != MessageCategory.Default;
        }

        public void EscapeMessageNextTime(MessageCategory msgCategory, bool shouldHideNextTime = true)
        {
            if (shouldHideNextTime)
            {
                _settings.MessageManageDictionary[msgCategory] = true;
            }
            else
            {
                _settings.MessageManageDictionary.Remove(msgCategory);
            }
            _settings.Save();
        }

        public bool ShouldEscapeMessage(MessageCategory msgCategory)
        {
            return _settings.MessageManageDictionary.TryGetValue(msgCategory, out bool shouldHide) && shouldHide;
        }
    }
}
