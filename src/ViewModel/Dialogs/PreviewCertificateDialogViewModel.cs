/*
 * Shows one Consul topology certificate and lets the user save it to disk. Initialize stores the
 * certificate, from which TopologyService and Environment are derived; a null certificate raises
 * an error popup instead. The download command fetches the certificate text from the server. It
 * then asks the view, through a messenger message, for a save location and writes the text there
 * in a callback. Failures at either stage are shown as error popups addressed to this dialog's
 * window.
 */
using FluentValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using Workstation.Model;
using Workstation.Model.Domain.Configuration;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.View.Services;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Dialogs
{
    public class PreviewCertificateDialogViewModel : WorkstationViewModelBase
    {
        private readonly IAPIDataServiceLookups _apiUserGroupsServiceLookups;
        private static ILocalizedConstantsService _constantsService;
        public PreviewCertificateDialogViewModel(IAPIDataServiceLookups apiDataServiceLookups,
            ILocalizedConstantsService constantsService,
            IMessenger messenger)
        {
            _apiUserGroupsServiceLookups = apiDataServiceLookups;
            _constantsService = constantsService;
            MessengerInstance = messenger;
        }

        /// <summary>
        /// Call after construction. On null, TopologyCertificate keeps its previous value.
        /// </summary>
        public void Initialize(ConsulTopologyCertificate certificate)
        {
            if (certificate != null)
            {
                TopologyCertificate = certificate;
            }
            else
            {
                MessageBoxHelpers.PopupErrorMessage(_constantsService.GetPreviewCertificateFailed, WindowId, MessengerInstance, null, _constantsService);
            }
        }

        public ConsulTopologyCertificate TopologyCertificate { get; private set; }

        /// <summary>
        /// The as-cast yields null when the certificate's parent is not a ConsulTopologyService.
        /// </summary>
        public ConsulTopologyService TopologyService => TopologyCertificate?.ParentDataObject as ConsulTopologyService;

        /// <summary>
        /// Null when no certificate is set.
        /// </summary>
        public RestEnvironment Environment => TopologyCertificate?.ConsulProject.Environment;

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    MessengerInstance.Send(WindowActionMessage(WindowActions.Cancel), WindowId);
                }));
            }
        }

        private RelayCommand _downloadCertificateCommand;
        public RelayCommand DownloadCertificateCommand
        {
            get
            {
                return _downloadCertificateCommand ?? (_downloadCertificateCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        // Fetched before the save dialog is requested, so a failed lookup reports
                        // an error without asking for a path.
                        string certificateBinary = await _apiUserGroupsServiceLookups.GetCertificateBinaryOfServiceById(Environment.EnvironmentDTO, TopologyService.TopologyServiceDTO, TopologyCertificate.CertificateDTO);

                        // The callback catches its own failures, because exceptions inside an
                        // async lambda do not reach the outer catch.
                        CreateSystemSaveFileDialogMessage saveDialogMessage = new CreateSystemSaveFileDialogMessage(async (uri) =>
                        {
                            try
                            {
                                // FileMode.Create makes a new file or truncates an existing one,
                                // and the text goes through a StreamWriter with its default
                                // encoding.
                                using (FileStream createStream = new FileStream(uri.LocalPath, FileMode.Create))
                                using (StreamWriter registrationConfigWriter = new StreamWriter(createStream))
                                {
                                    await registrationConfigWriter.WriteAsync(certificateBinary);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBoxHelpers.PopupErrorMessage(ex, _constantsService.DownloadCertificateFailed, WindowId, MessengerInstance);
                            }
                        })
                        {
                            // The suggested file name is the service's name, with .cer as both the
                            // extension and the filter.
                            DefaultExt = "*.cer",
                            FileName = TopologyService.Name,
                            Filter = "Text file (*.cer)|*.cer"
                        };
                        MessengerInstance.Send(saveDialogMessage);
                    }
                    catch (Exception e)
                    {
                        MessageBoxHelpers.PopupErrorMessage(e, _constantsService.DownloadCertificateFailed, WindowId, MessengerInstance);
                    }
                }, CanDownloadCertificate));
            }
        }

        /// <summary>
        /// While the environment is connected, downloading needs ManageEnvironment on its
        /// configuration project. The == true check turns a null anywhere in that chain into false.
        /// </summary>
        private bool CanDownloadCertificate()
        {
            if (Environment?.Status == ConnectionStatus.Connected)
            {
                return Environment?.ConfigurationProject?.CanPerformAction(PermissibleActions.ManageEnvironment) == true;
            }
            return true;
        }

        /// <summary>
        /// The message that makes this dialog's window close or cancel.
        /// </summary>
        private static GenericMessage<WindowActions> WindowActionMessage(WindowActions action)
        {
            return new GenericMessage<WindowActions>(action);
        }
    }
}
