/*
 * Builds CreateMessageBoxMessage objects for error, information, confirmation and download prompts
 * and sends them through an MVVM Light messenger, using Messenger.Default whenever the caller
 * passes none. Captions and format strings come from a localized constants service, unless a
 * method is given its own instance; the service is resolved lazily from ViewModelLocator and
 * cached in a static field. Error and information popups log the message's detail text before
 * sending, while the confirmation-style popups send without logging. Overloads that take callbacks
 * map the result the user picks onto the caller's actions inside a lambda carried by the message.
 */
using System;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Utils
{
    public static class MessageBoxHelpers
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(MessageBoxHelpers).FullName);
        private static ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// The first read pulls ViewModelLocator.LocalizedConstants and caches it. If the locator
        /// yields null, a plain Exception is thrown, so every popup that reads a caption fails
        /// until the service exists. The setter is public while the getter is private, which lets
        /// outside code inject an instance; assigning null makes the next read go back to the
        /// locator.
        /// </summary>
        public static ILocalizedConstantsService LocalizedConstantsService
        {
            private get
            {
                if (_localizedConstantsService == null)
                {
                    _localizedConstantsService = ViewModelLocator.LocalizedConstants;
                    if (_localizedConstantsService == null)
                    { 
                        throw new Exception("Failed to get the localized constants service");
                    }
                }
                return _localizedConstantsService;
            }
            set
            {
                _localizedConstantsService = value;
            }
        }
        /// <summary>
        /// Extension overload with a null caption and no callback. The details come from
        /// GenerateErrorString with the localized inner-exception format, and the exception is
        /// handed to the logger together with the detail text.
        /// </summary>
        public static void PopupErrorMessage(this Exception ex, string errorMsg, string windowToken = null, IMessenger messenger = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(windowToken,
                                                                 errorMsg,
                                                                 null,
                                                                 WorkstationMessageBoxButton.OK,
                                                                 MessageBoxImage.Error,
                                                                 WorkstationMessageBoxResult.None,
                                                                 WorkstationMessageBoxResult.OK);
            string exInfo = ex.GenerateErrorString(LocalizedConstantsService.InnerExceptionInfo);
            msg.AdditionalInformation = exInfo;
            _logger.Error(msg.DetailText(), ex);
            // Logging happens before Send, so the entry is written even if a handler of the
            // message throws.
            messenger.Send(msg);
        }


        /// <summary>
        /// Unlike the extension overload, this one sets the localized error caption and builds the
        /// details itself. AggregateException is tested first and gets the detail string for its
        /// inner exceptions. Any other exception with an inner one gets only one level: message
        /// "Save failed" with inner "Disk full" becomes string.Format(InnerExceptionInfo, "Save
        /// failed", "Disk full"). Otherwise the bare message is used.
        /// </summary>
        public static void PopupErrorMessage(Action<WorkstationMessageBoxResult> callback, Exception ex, string errorMsg, string windowToken = null, IMessenger messenger = null)
        {

            if (messenger == null)
                messenger = Messenger.Default;
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(callback,
                                                                 windowToken,
                                                                 errorMsg,
                                                                    LocalizedConstantsService.ERROR_CAPTION,
                                                                 WorkstationMessageBoxButton.OK,
                                                                 MessageBoxImage.Error,
                                                                 WorkstationMessageBoxResult.None,
                                                                 WorkstationMessageBoxResult.OK);
            var additionInfo = ex.Message;
            if (ex is AggregateException)
            {
                additionInfo = ExceptionExtensions.GenerateErrorDetailString(ex as AggregateException);
            }
            else if (ex.InnerException != null)
            {
                additionInfo = string.Format(LocalizedConstantsService.InnerExceptionInfo, additionInfo, ex.InnerException.Message);
            }
            msg.AdditionalInformation = additionInfo;

            _logger.Error(msg.DetailText(), ex);
            messenger.Send(msg);


        }


        /// <summary>
        /// Error popup with a caller-chosen button set and ready-made detail text. The details
        /// panel starts expanded only when that text has non-whitespace content, and the log call
        /// records just the detail text with no exception.
        /// </summary>
        public static void PopupErrorMessage(Action<WorkstationMessageBoxResult> callback, string errorMsg,
                                              WorkstationMessageBoxButton messageBoxButton = WorkstationMessageBoxButton.OK,
                                              string additionalInfo = null, string windowToken = null, IMessenger messenger = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            // A SkipStop box passes Skip as the final result argument, and every other button set
            // passes OK; for example, OKCancel gets OK.
            WorkstationMessageBoxResult defaultResult = messageBoxButton == WorkstationMessageBoxButton.SkipStop ? WorkstationMessageBoxResult.Skip : WorkstationMessageBoxResult.OK;
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(callback,
                                                                 windowToken,
                                                                 errorMsg,
                                                                    LocalizedConstantsService.ERROR_CAPTION,
                                                                 messageBoxButton,
                                                                 MessageBoxImage.Error,
                                                                 WorkstationMessageBoxResult.None,
                                                                 defaultResult) { AdditionalInformation = additionalInfo, IsAdditionInformationExpanded = !string.IsNullOrWhiteSpace(additionalInfo) };
            _logger.Error(msg.DetailText());
            messenger.Send(msg);
        }

        /// <summary>
        /// When no service instance is passed, this falls back to the static property and writes a
        /// debug entry each time, so every caller still on the static path adds a log line per
        /// popup. No callback is attached.
        /// </summary>
        public static void PopupErrorMessage(string errorMsg, string windowToken = null, IMessenger messenger = null, string additionalInformation = null, ILocalizedConstantsService localizedConstantsService = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            if (localizedConstantsService == null)
            {
                localizedConstantsService = LocalizedConstantsService;
                _logger.Debug("Static localized service should be deprecated,"
                                                          + "Avoid using the static constant service and instance pass a new instance");
            }
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(windowToken,
                                                           errorMsg,
                                                              localizedConstantsService.ERROR_CAPTION,
                                                           WorkstationMessageBoxButton.OK,
                                                           MessageBoxImage.Error,
                                                           WorkstationMessageBoxResult.None,
                                                           WorkstationMessageBoxResult.OK) { AdditionalInformation = additionalInformation, IsAdditionInformationExpanded = !StringExtensions.IsNullOrEmpty(additionalInformation) };
            _logger.Error(msg.DetailText());
            messenger.Send(msg);
        }

        /// <summary>
        /// Uses the localized information caption and logs at Info level. The icon defaults to
        /// Information, but callers may pass another MessageBoxImage while the caption stays the
        /// same.
        /// </summary>
        public static void PopupInfoMessage(string infoMsg, string windowToken = null, IMessenger messenger = null, string additionalInformation = null, MessageBoxImage image = MessageBoxImage.Information)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(windowToken,
                                                           infoMsg,
                                                             LocalizedConstantsService.INFO_CAPTION,
                                                           WorkstationMessageBoxButton.OK,
                                                           image,
                                                           WorkstationMessageBoxResult.None,
                                                           WorkstationMessageBoxResult.OK) { AdditionalInformation = additionalInformation, IsAdditionInformationExpanded = !StringExtensions.IsNullOrEmpty(additionalInformation) };
            _logger.Info(msg.DetailText());
            messenger.Send(msg);
        }

        /// <summary>
        /// Question box with OK and Cancel whose details always show the target URL expanded.
        /// Category marks it as an external-application query. The raw result goes straight to the
        /// callback, and nothing is logged, so the URL is not written to the log here.
        /// </summary>
        public static void PopupOpenExternalAppConfirmation(string externalURL, string windowToken, Action<WorkstationMessageBoxResult> callback, IMessenger messenger = null, ILocalizedConstantsService localizedConstantsService = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            if (localizedConstantsService == null)
            {
                localizedConstantsService = LocalizedConstantsService;
                _logger.Debug("Static localized service should be deprecated,"
                                                          + "Avoid using the static constant service and instance pass a new instance");
            }

            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(callback,
                                                       windowToken,
                                                       localizedConstantsService.OPEN_EXTERNAL_URL_CONFIRMATION,
                                                       localizedConstantsService.INFO_CAPTION,
                                                       WorkstationMessageBoxButton.OKCancel,
                                                       MessageBoxImage.Question,
                                                       WorkstationMessageBoxResult.Cancel,
                                                       WorkstationMessageBoxResult.OK) { AdditionalInformation = externalURL, IsAdditionInformationExpanded = true, Category = MessageCategory.OpenExternalApplicationQuery };
            messenger.Send(msg);
        }

        public static void PopupConfirmation(string confirmationContext, string windowToken, Action confirmedCallback, string additionalInfo = null, IMessenger messenger = null, Action canceledCallback = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            // Only OK runs confirmedCallback; any other result runs canceledCallback. Both
            // callbacks are optional, and a missing one is skipped.
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(result =>
            {
                if (result == WorkstationMessageBoxResult.OK)
                {
                    if (confirmedCallback != null) confirmedCallback();
                }
                else
                {
                    if (canceledCallback != null) canceledCallback();
                }
            }, windowToken,
                confirmationContext, LocalizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.OKCancel, MessageBoxImage.Exclamation, WorkstationMessageBoxResult.Cancel,
                   WorkstationMessageBoxResult.OK)
            { AdditionalInformation = additionalInfo, IsAdditionInformationExpanded = !string.IsNullOrWhiteSpace(additionalInfo) };
            messenger.Send(msg);
        }


        public static void PopupYesNoConfirmation(string confirmationContext, string windowToken, Action yesCallback, Action noCallback = null, string additionalInfo = null, IMessenger messenger = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            // Yes and No are checked separately, so a result that is neither runs no callback.
            // This differs from PopupConfirmation, where anything but OK counts as cancel.
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(result =>
            {
                if (result == WorkstationMessageBoxResult.Yes)
                {
                    if (yesCallback != null) yesCallback();
                }

                if (result == WorkstationMessageBoxResult.No)
                {
                    if (noCallback != null) noCallback();
                }
            }, windowToken,
                confirmationContext, LocalizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.YesNo, MessageBoxImage.Question, WorkstationMessageBoxResult.No,
                   WorkstationMessageBoxResult.Yes)
            { AdditionalInformation = additionalInfo, IsAdditionInformationExpanded = !string.IsNullOrWhiteSpace(additionalInfo) };
            messenger.Send(msg);
        }


        /// <summary>
        /// The caption comes from the caller rather than the localized service, so this method
        /// never reads LocalizedConstantsService. Open runs confirmedCallback, and every other
        /// result runs canceledCallback.
        /// </summary>
        public static void PopupDownloadSuccess(string confirmationContext, string captionText, string windowToken, Action confirmedCallback, string additionalInfo = null, IMessenger messenger = null, Action canceledCallback = null)
        {
            if (messenger == null)
                messenger = Messenger.Default;
            CreateMessageBoxMessage msg = new CreateMessageBoxMessage(result =>
            {
                if (result == WorkstationMessageBoxResult.Open)
                {
                    if (confirmedCallback != null) confirmedCallback();
                }
                else
                {
                    if (canceledCallback != null) canceledCallback();
                }
            }, windowToken,
                confirmationContext, captionText, WorkstationMessageBoxButton.OpenCancel, MessageBoxImage.Information, WorkstationMessageBoxResult.Cancel,
                   WorkstationMessageBoxResult.Open)
            { AdditionalInformation = additionalInfo, IsAdditionInformationExpanded = !string.IsNullOrWhiteSpace(additionalInfo) };
            messenger.Send(msg);
        }

    }
}
