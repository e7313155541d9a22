/*
 * Moves Command Manager scripts between a server environment and local files. Download and open
 * both end in DownloadScriptToLocal, which fetches base64 content through the API service and
 * writes the decoded bytes. Download gets its path from a save-file dialog message, while open
 * writes to a temp folder and hands the file to the shell. Upload picks a file through an
 * open-file dialog message awaited with a TaskCompletionSource and base64-encodes it. It then
 * sends a save-dialog message whose callback saves the script to the chosen folder and, if
 * requested, certifies it. Failures inside the try blocks are shown as error popups rather than
 * passed to callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Utils.Extensions;
using Workstation.Model.Services.RestServer;
using Workstation.ViewModel.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Utils;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Utils;
using Workstation.View.Services.BrowsingDialogMessages;


namespace Workstation.ViewModel.Services.Operations
{
    /// <summary>
    /// A service to do the Command Manager script related tasks.
    /// </summary>
    public class CommandManagerService : ICommandManagerService
    {
        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly ICertifyRestObjectService _certifyService;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IMessenger _messenger;

        /// <summary>
        /// Static, so it is shared by every instance; each constructor reassigns it with the same
        /// type name.
        /// </summary>
        private static ILog _logger;
        /// <summary>
        /// Maps local file extensions to script object types. Upload looks it up by key, while
        /// download and open search it by value. The default comparer is case-sensitive, so
        /// uploading "a.PY" takes the unknown-extension path.
        /// </summary>
        private readonly Dictionary<string, ClientObjectType> _fileExtensionToClientTypeDict =
            new Dictionary<string, ClientObjectType>()
        {
            { ".py", ClientObjectType.PythonScript},
            { ".ipynb", ClientObjectType.JupyterNotebook},
        };

        public CommandManagerService(IAPIDataServiceActions apiDataServiceActions,
            ICertifyRestObjectService certifyService,
            ILocalizedConstantsService localizedConstantsService,
            IMessenger messenger)
        {
            _apiDataServiceActions = apiDataServiceActions;
            _certifyService = certifyService;
            _localizedConstantsService = localizedConstantsService;
            _messenger = messenger;

            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Downloads script content from environment to local.
        /// </summary>
        /// <param name="restScript">The rest script to be downloaded.</param>
        /// <param name="windowId">The window identifier.</param>
        public void DownloadScript(RestScript restScript, string windowId = null)
        {
            if (restScript == null)
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.INVALID_VALUE_PROVIDED,
                    windowId, _messenger, "restScript");
                return;
            }

            // Runs when the user confirms the save dialog. It is an async lambda typed as Action,
            // so the dialog cannot await it, and errors surface only through the popup in
            // DownloadScriptToLocal.
            Action<Uri> onOkAction = async (uri) =>
            {
                await DownloadScriptToLocal(restScript, uri.LocalPath, windowId);
            };

            // find the matching extension/ClientObjectType pair
            var extension = _fileExtensionToClientTypeDict
                .FirstOrDefault(x => x.Value == restScript.WorkstationObjectType).Key;

            // Create the dialog message
            var message = new CreateSystemSaveFileDialogMessage(onOkAction)
            {
                OverwritePrompt = true,
                DefaultExt = $"*{extension}",
                Filter = $"Scripts|*{extension}",
                ParentWindowId = windowId,
                FileName = restScript.Name
            };
            // When the script type matches no dictionary value, FirstOrDefault returns a default
            // pair whose Key is null. The dialog then gets DefaultExt "*" and Filter "Scripts|*".
            _messenger.Send(message);
        }

        /// <summary>
        /// The argument checks sit inside the try, so a null script or an empty path also ends in
        /// the popup and false. Callers use the bool to decide whether to go on.
        /// </summary>
        private async Task<bool> DownloadScriptToLocal(RestScript restScript, string filePath, string windowId = null)
        {
            try
            {
                restScript.EnsureObjectNotNull(nameof(restScript));
                filePath.EnsureStringNotEmpty(nameof(filePath));

                // get script content
                var project = restScript.Project;
                // A null Project passes null DTOs through to the API call. The server returns the
                // content as a base64 string, which is decoded below.
                string base64CodeString = await _apiDataServiceActions
                    .GetScriptContent(project?.EnvironmentDTO, project?.ProjectDTO, restScript.Id).RunModal(windowId, _messenger);

                // write file to local
                var scriptBytes = Convert.FromBase64String(base64CodeString);
                // WriteAllBytes creates or replaces the file. The save dialog already asked before
                // overwriting, and OpenScript simply replaces its earlier temp copy.
                File.WriteAllBytes(filePath, scriptBytes);
                return true;
            }
            catch (Exception e)
            {
                MessageBoxHelpers.PopupErrorMessage(e, _localizedConstantsService.DownloadScriptFailed,
                    windowId, _messenger);
                return false;
            }
        }

        /// <summary>
        /// Opens script content in browser.
        /// </summary>
        /// <param name="restScript">The rest script to be opened.</param>
        /// <param name="windowId">The window identifier.</param>
        public async Task OpenScript(RestScript restScript, string windowId = null)
        {
            if (restScript == null)
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.INVALID_VALUE_PROVIDED,
                    windowId, _messenger, "restScript");
                return;
            }

            // find the matching extension/ClientObjectType pair
            var extension = _fileExtensionToClientTypeDict
                .FirstOrDefault(x => x.Value == restScript.WorkstationObjectType).Key;
            // Create temp file
            Directory.CreateDirectory($"{Path.GetTempPath()}{Constants.SCHEMA_DOMAIN}");
            // GetTempPath ends with a separator, so plain concatenation forms a valid folder path.
            // A Python script named "a" becomes <temp><SCHEMA_DOMAIN>\a.py. The name goes through
            // ConvertToValidFileName first, so opening the same script again reuses the same file.
            var tempFile = $"{Path.GetTempPath()}{Constants.SCHEMA_DOMAIN}\\{restScript.Name.ConvertToValidFileName()}{extension}";
            
            // A false result means the error popup has already been shown, so nothing is launched.
            var result = await DownloadScriptToLocal(restScript, tempFile, windowId);
            // open the file using process
            if (result)
            {
                try
                {
                    // Passing a file path leaves it to the shell to pick the program registered
                    // for the extension. Exceptions, such as an extension with no registered
                    // program, are shown as a popup.
                    Process.Start(tempFile);
                }
                catch (Exception e)
                {
                    MessageBoxHelpers.PopupErrorMessage(e, _localizedConstantsService.OpenScriptFailed,
                        windowId, _messenger);
                }
            }
        }

        /// <summary>
        /// Uploads the local script.
        /// </summary>
        /// <param name="availableEnvironments">The available environments.</param>
        /// <param name="windowId">The window identifier.</param>
        public async Task UploadScript(List<IWorkstationEnvironment> availableEnvironments,
            string windowId = null)
        {
            // An empty environment list is reported and stops the upload before any file dialog
            // appears.
            if (availableEnvironments.IsEmpty())
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.INVALID_VALUE_PROVIDED,
                    windowId, _messenger, "availableEnvironments");
                return;
            }

            // select script file and get script content
            var uri = await SelectLocalScript(windowId);
            // Null comes from the cancel callback in SelectLocalScript.
            if (uri == null)
            {
                _logger.Info("User cancelled the file selection for uploading script.");
                return;
            }

            var fileNameWithoutExt = Path.GetFileNameWithoutExtension(uri.LocalPath);
            // The lookup needs an exact key match, including the leading dot and letter case.
            if (!_fileExtensionToClientTypeDict.TryGetValue(Path.GetExtension(uri.LocalPath), out ClientObjectType type))
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.UnknownFileExtension,
                       windowId, _messenger);
                return;
            }

            string scriptContent;
            try
            {
                var codeBytes = File.ReadAllBytes(uri.LocalPath);
                // Base64 is the form the save call takes, the reverse of the decoding done on
                // download.
                scriptContent = Convert.ToBase64String(codeBytes);
            }
            catch (Exception e)
            {
                MessageBoxHelpers.PopupErrorMessage(e, _localizedConstantsService.GetScriptContentFailed,
                       windowId, _messenger);
                return;
            }

            // send messages to show the save dialog
            ShowSaveScriptDialog(fileNameWithoutExt, scriptContent, type, availableEnvironments, windowId);
        }

        /// <summary>
        /// Selects the local script.
        /// </summary>
        /// <param name="windowId">The window identifier.</param>
        private async Task<Uri> SelectLocalScript(string windowId = null)
        {
            // Turns the callback-based dialog message into an awaitable. TrySetResult keeps a
            // second callback from throwing if both happen to fire.
            var callbackTask = new TaskCompletionSource<Uri>();

            Action<Uri> okAction = selectedScriptFile =>
            {
                callbackTask.TrySetResult(selectedScriptFile);
            };

            Action notOKAction = () =>
            {
                callbackTask.TrySetResult(null);
            };

            // Built from the dictionary keys, for example "Scripts|*.py; *.ipynb".
            var filter = _fileExtensionToClientTypeDict.Keys.Select(e => "*" + e);
            var msg = new CreateSystemOpenFileDialogMessage(okAction)
            {
                Title = _localizedConstantsService.SelectFileDialogCaption,
                CheckFileExists = true,
                Filter = "Scripts|" + String.Join("; ", filter),
                OnCanceled = notOKAction,
                ParentWindowId = windowId
            };
            _messenger.Send(msg);

            // Completes only when one of the two callbacks above runs: the file URI on OK, null on
            // cancel.
            return await callbackTask.Task;
        }

        private void ShowSaveScriptDialog(string suggestedFileName, string content,
            ClientObjectType type, List<IWorkstationEnvironment> availableEnvironments, string windowId = null)
        {
            // The generic save dialog supplies five values; promptOption and canOverwrite are not
            // used. A failed save returns null after its own popup, so certification runs only for
            // a saved script whose certify box was ticked.
            Action<IWorkstationContainer, string, bool, Model.Enums.PromptOption, bool> onOkAction = async (container, fileName, willBeCertified, promptOption, canOverwrite) =>
            {
                var saveResult = await SaveScript(content, type, container, fileName, windowId);
                if (saveResult != null && willBeCertified)
                    await _certifyService.CertifyRestObject(saveResult, true, windowId);
            };
            // Hides local saving, smart mode and the prompt option, and shows the certify choice.
            // It passes the script type as OriginalClientObjectType.
            var message = new CreateGenericSaveDialogMessage(windowId, availableEnvironments, onOkAction, suggestedFileName)
            {
                CanSaveToLocal = false,
                IsCertifyVisible = true,
                IsSmartModeVisible = false,
                OriginalClientObjectType = type,
                IsPromptOptionVisible = false
            };
            _messenger.Send(message);
        }

        private async Task<RestObject> SaveScript(string content, ClientObjectType type,
            IWorkstationContainer container, string fileName, string windowId = null)
        {
            try
            {
                // The chosen container is read as a RestFolder, and its project supplies the
                // environment and project DTOs for the save call.
                var restFolder = container as RestFolder;
                var project = restFolder?.Project;
                var environmentDTO = project?.EnvironmentDTO;
                var projectDTO = project?.ProjectDTO;

                // save the script if necessary
                var id = await _apiDataServiceActions
                    .SaveScriptContent(environmentDTO, projectDTO, restFolder.ContainerDTO, fileName,
                        content, type).RunModal(windowId, _messenger);

                // construct object and add it to local folder
                var dto = new EVRELORObjectDTO { Name = fileName, Id = id, Type = Model.ObjectType.CommandManagerScript };
                // Builds the result locally from the entered name and the id returned by the
                // server, typed as CommandManagerScript, without reloading it. This is the object
                // handed to certification.
                return EVRELORDataObjectHelper.Create(project, dto);
            }
            catch (Exception e)
            {
                MessageBoxHelpers.PopupErrorMessage(e, _localizedConstantsService.SaveScriptContentFailed,
                       windowId, _messenger);
                return null;
            }
        }
    }
}
