/*
 * Builds email payloads and bodies: a JSON notification for a list of user ids, the welcome email
 * for a newly created user, and publish-dossier templates for the publisher and the receivers.
 * Localized texts come from LocalizedConstantsService, which is fetched lazily from
 * ViewModelLocator on first use and cached in a static field unless a caller sets it first. The
 * publish templates share GetCommonPublishDossierEmailTemplate for greeting, links and disclaimer.
 * They then set subject and body depending on whether one or several objects were published.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Utils.EmailTemplates;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Services;
using Workstation.ViewModel;

namespace Workstation.Model.Utils
{
    public static class SendEmailHelper
    {
        private static ILocalizedConstantsService _localizedConstantsService;

        public static ILocalizedConstantsService LocalizedConstantsService
        {
            // The getter is private and the setter public, so callers may inject a service.
            // Otherwise the first read takes ViewModelLocator.LocalizedConstants and caches it,
            // and a null there throws on every read until one is available.
            private get
            {
                // Note that this was implemented differently because the intialization of the ViewModel local was not correct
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

        #region Generate Emails
        /// <summary>
        /// This method generates the json of an email notification to be sent to the given users.
        /// </summary>
        /// <returns>the serialized email</returns>
        public static string GenerateEmailJson(List<string> userIds, EmailNotificationType notificationType, string subject, string content, bool isHTML)
        {
            // A null subject or content becomes an empty string; a null userIds list makes ToArray
            // throw.
            var email = new
            {
                Subject = subject ?? string.Empty,
                Content = content ?? string.Empty,
                IsHTML = isHTML,
                NotificationType = DecodeNotificationType(notificationType),
                UserIds = userIds.ToArray()
            };

            return JsonConvert.SerializeObject(email);
        }

        private static string DecodeNotificationType(EmailNotificationType notificationType)
        {
            // Only defined members pass, so a cast integer outside the enum throws
            // ArgumentException instead of being serialized as a number; the JSON carries the
            // member name.
            if (Enum.IsDefined(typeof(EmailNotificationType), notificationType))
            {
                return Enum.GetName(typeof(EmailNotificationType), notificationType);
            }
            throw new ArgumentException(Constants.INVALID_VALUE_PROVIDED, nameof(notificationType));
        }



        #region User Creation

        /// <summary>
        /// Default Email Content for Welcome Email  
        /// </summary>
        public static string GenerateUserCreationEmailContent(string subject, UserDTO user, RestEnvironment restEnvironment)
        {

            EnsureNotNull(subject, nameof(subject));
            EnsureNotNull(user, nameof(user));
            // nameof(user.Login) gives Login, so the exception names the property, not the path.
            EnsureNotNull(user.Login, nameof(user.Login));
            EnsureNotNull(user.Name, nameof(user.Name));
            EnvironmentDTO environment = restEnvironment.EnvironmentDTO;
            EnsureNotNull(environment, nameof(environment));

            // The Uri constructor throws on a URL it cannot parse; its Host later becomes
            // EnvironmentName.
            Uri serverUri = new Uri(environment.DossierServerURL);
            // Resolved relative to the server URL, so a trailing slash matters: a path /lib/ gives
            // /lib/app/publish, while /lib gives /app/publish.
            string viewDossierWebLink = new Uri(serverUri, "app/publish").ToString();
            string viewDossierMobileLink = new Uri(new Uri("dossier://"), $"?url={viewDossierWebLink}&mode=0&append=true").ToString();
            string password = user.EncryptedPassword ?? string.Empty;
            // Only a non-blank stored password is decrypted; otherwise the email shows an empty
            // password.
            if (!string.IsNullOrWhiteSpace(password))
            {
                password = user.EncryptedPassword.Decrypt().SecureStringToString();
            }
            return new CreateUserEmailTemplate
            {
                // Use the localization service of localized constants
                Subject = subject,
                Greeting = string.Format(LocalizedConstantsService.EMAIL_GREETING, user.Name),
                Invite = string.Format(LocalizedConstantsService.EMAIL_INVITE, restEnvironment.Owner?.Name),
                EnvironmentName = serverUri.Host,
                WebLink = viewDossierWebLink,
                WebText = LocalizedConstantsService.EMAIL_WEB_TEXT,
                MobileLink = viewDossierMobileLink,
                MobileText = LocalizedConstantsService.EMAIL_MOBILE_TEXT,
                Credentials = LocalizedConstantsService.EMAIL_CREDENTIALS,
                UserNameLabel = LocalizedConstantsService.EMAIL_USERNAME,
                UserName = user.Login,
                PasswordLabel = LocalizedConstantsService.EMAIL_PASSWORD,
                Password = password,
                ViewDisclaimer = LocalizedConstantsService.VIEW_IN_APP_DISCLAIMER
            }.TransformText();
        }
        #endregion
        #region Send dossier emails

        public static PublishDossierEmailTemplate GenerateDossierPublisherEmailTemplate(List<RestObject> restObjects, string webLink)
        {
            // An empty list throws ArgumentNullException, as in the receiver method and the shared
            // helper.
            if (restObjects.IsEmpty())
            {
                throw new ArgumentNullException("restObjects", Constants.INVALID_VALUE_PROVIDED);
            }

            var emailTemplate = GetCommonPublishDossierEmailTemplate(restObjects, webLink);
            // With one object, the body names it; with more, e.g. three, subject and body take the
            // count 3 instead of names.
            if (restObjects.Count == 1)
            {
                emailTemplate.Subject = LocalizedConstantsService.EMAIL_PUBLISHER_SUBJECT;
                emailTemplate.Body = string.Format(LocalizedConstantsService.EMAIL_PUBLISHER_BODY, restObjects.First().Name);
            }
            else
            {
                emailTemplate.Subject = string.Format(LocalizedConstantsService.EMAIL_PUBLISHER_SUBJECT_MULTIOBJ, restObjects.Count);
                emailTemplate.Body = string.Format(LocalizedConstantsService.EMAIL_PUBLISHER_BODY_MULTIOBJ, restObjects.Count);
            }

            return emailTemplate;
        }

        public static PublishDossierEmailTemplate GenerateDossierReceiverEmailTemplate(List<RestObject> restObjects, string publisherName, string webLink)
        {
            if (restObjects.IsEmpty())
            {
                throw new ArgumentNullException("restObjects", Constants.INVALID_VALUE_PROVIDED);
            }

            var emailTemplate = GetCommonPublishDossierEmailTemplate(restObjects, webLink);
            if (restObjects.Count == 1)
            {
                // The receiver texts add the publisher name as the first format argument, before
                // the object name or count.
                emailTemplate.Subject = string.Format(LocalizedConstantsService.EMAIL_RECEIVER_SUBJECT, publisherName);
                emailTemplate.Body = string.Format(LocalizedConstantsService.EMAIL_RECEIVER_BODY, publisherName, restObjects.First().Name);
            }
            else
            {
                emailTemplate.Subject = string.Format(LocalizedConstantsService.EMAIL_RECEIVER_SUBJECT_MULTIOBJ, publisherName, restObjects.Count);
                emailTemplate.Body = string.Format(LocalizedConstantsService.EMAIL_RECEIVER_BODY_MULTIOBJ, publisherName, restObjects.Count);
            }

            return emailTemplate;
        }

        private static PublishDossierEmailTemplate GetCommonPublishDossierEmailTemplate(List<RestObject> restObjects, string webLink)
        {
            if (restObjects.IsEmpty())
            {
                throw new ArgumentNullException("restObjects", Constants.INVALID_VALUE_PROVIDED);
            }

            var emailTemplate = new PublishDossierEmailTemplate
            {
                Greeting = string.Format(LocalizedConstantsService.EMAIL_GREETING, "{&RecipientName}"),
                WebDossierLink = webLink,
                ViewDisclaimer = LocalizedConstantsService.VIEW_IN_APP_DISCLAIMER
            };

            emailTemplate.WebDossierText = LocalizedConstantsService.EMAIL_WEB_TEXT;
            emailTemplate.MobileDossierText = LocalizedConstantsService.EMAIL_MOBILE_TEXT;
            // Built the same way as the mobile link in the welcome email, from the web link
            // already assigned above.
            emailTemplate.MobileDossierLink = new Uri(new Uri("dossier://"), $"?url={emailTemplate.WebDossierLink}&mode=0&append=true").ToString();

            return emailTemplate;
        }

        #endregion
        private static void EnsureNotNull(object obj, string propertyName)
        {
            if (obj == null)
            {
                // Reading the localized message also triggers the lazy service lookup, which can
                // itself throw before the ArgumentNullException.
                throw new ArgumentNullException(propertyName, LocalizedConstantsService.INVALID_VALUE_PROVIDED);
            }
        }

        #endregion
    }
}
