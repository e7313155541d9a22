/*
 * Message asking for a plugin command to run, with a reply callback and an error callback reached
 * through ExecuteCallback and ExecuteError. JSFunctionParameters builds the parameter DTO for the
 * plugin's JavaScript from the selected object or, failing that, the smart-folder menu item, then
 * adds the command and the environments. SelectedObject, ItemKey and Environments are set after
 * construction, so they must be assigned before JSFunctionParameters is called.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Plugin;
using Workstation.ViewModel;
using Workstation.ViewModel.Utils.Plugin;
using Workstation.ViewModel.Widgets.Menus;

#endregion using

namespace Workstation.View.Services
{
    public class PluginCommandExecutionMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// The command of the plugin is run in the plugin's window; its reply goes to callback,
        /// a failure to errorCallback.
        /// </summary>
        public PluginCommandExecutionMessage(string pluginId, string windowId, string command,
            Action<PluginCommandExecutionResponse> callback, Action<Exception> errorCallback) : base(callback, errorCallback)
        {
            PluginId = pluginId;
            WindowId = windowId;
            Command = command;
        }

        public string PluginId { get; private set; }

        public string WindowId { get; private set; }

        public string Command { get; private set; }


        /// <summary>
        /// Returns whatever the base Execute returns for the wrapped response.
        /// </summary>
        public object ExecuteCallback(PluginCommandExecutionResponse retVal)
        {
            return Execute(new object[] { retVal });
        }

        /// <summary>
        /// Routes the exception to the error callback through InvokeError, also wrapped in an
        /// array.
        /// </summary>
        public object ExecuteError(Exception ex)
        {
            return InvokeError(new object[] { ex });
        }

        private static ILog _logger = LogManager.GetLogger(typeof(PluginCommandExecutionMessage).FullName);

        public IWorkstationObject SelectedObject { get; set; }


        /// <summary>
        /// A non-null SelectedObject takes precedence over the menu item; with neither, the DTO
        /// carries only Command and AvailableEnvironments. A null view model passes safely through
        /// the ?. access.
        /// </summary>
        public PluginJSFunctionParametersDTO JSFunctionParameters(ISmartFolderCtrlViewModel smartFolderCtrlViewModel)
        {
            var jsFunctionParameters = new PluginJSFunctionParametersDTO();
            var menuItemViewModel = smartFolderCtrlViewModel?.MenuItemViewModel;

            //Selected Object
            if (SelectedObject != null)
            {
                jsFunctionParameters = GetJSFunctionParams(jsFunctionParameters, menuItemViewModel, SelectedObject);
            }
            //SmartFolder
            else if (menuItemViewModel != null)
            {
                // Smart-folder path: the type always comes from the menu item, but project and
                // folder are filled only when the item has a parent browsing node. A node that is
                // not an IWorkstationContainer reaches PluginFolderInfoDTO as null.
                var parentNode = menuItemViewModel.ParentBrowsingNode;
                jsFunctionParameters.SmartFolderType = PluginTypesHelper.GetPluginSmartFolderType(menuItemViewModel.SmartFolder).ToString();
                if (parentNode != null)
                {
                    jsFunctionParameters.Project = new PluginProjectInfoDTO(parentNode.Project);
                    jsFunctionParameters.Folder = new PluginFolderInfoDTO(parentNode as IWorkstationContainer);
                }
            }

            // Set after both branches, so these two values are filled on every path.
            jsFunctionParameters.Command = Command;

            jsFunctionParameters.AvailableEnvironments = Environments;
            return jsFunctionParameters;
        }

        /// <summary>
        /// Fills the given DTO in place and returns the same instance. Any exception is logged and
        /// swallowed, so the caller gets the fields set before the failure; for example, Name, Id
        /// and Environment are filled but not Privileges when ConfigurationProject is null.
        /// </summary>
        private PluginJSFunctionParametersDTO GetJSFunctionParams(PluginJSFunctionParametersDTO jsFunctionParameters, IApplicationMenuItemViewModel menuItemViewModel, IWorkstationObject selectedObject)
        {
            try
            {
                jsFunctionParameters.SelectedObjectName = selectedObject.Name;
                jsFunctionParameters.SelectedObjectId = selectedObject.Id;
                //Selected Environment
                if (selectedObject is RestEnvironment)
                {
                    var env = selectedObject as RestEnvironment;
                    jsFunctionParameters.Environment = new PluginEnvironmentInformationDTO(env);
                    // An environment takes its privileges from its configuration project, with
                    // each one converted to an int.
                    jsFunctionParameters.Privileges = env.ConfigurationProject.Privileges.Cast<int>().ToList();
                }
                else
                {
                    //Selected Project
                    var restProj = selectedObject.Project as RestProject;
                    // An object whose project is not a RestProject gets only its name and id.
                    if (restProj != null)
                    {
                        jsFunctionParameters.Environment = new PluginEnvironmentInformationDTO(restProj.Environment);
                        jsFunctionParameters.Privileges = restProj.Privileges.Cast<int>().ToList();
                        jsFunctionParameters.Project = new PluginProjectInfoDTO(restProj);
                        //selected folder
                        var folder = selectedObject is RestObject ? (selectedObject as RestObject).DecodedAncestors?.LastOrDefault() : null;
                        // Folder is the last entry of the decoded ancestors; objects that are not
                        // RestObjects, or whose ancestor list is null or empty, leave Folder
                        // unset.
                        if (folder != null)
                        {
                            jsFunctionParameters.Folder = new PluginFolderInfoDTO(folder);
                        }

                        if (menuItemViewModel != null)
                        {
                            jsFunctionParameters.SmartFolderType = PluginTypesHelper.GetPluginSmartFolderType(menuItemViewModel.SmartFolder).ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("couldn't generate js parameters", ex);
            }

            return jsFunctionParameters;
        }

        /// <summary>
        /// Key to retrieve pLuginViewItemModel
        /// </summary>
        public string ItemKey { get; set; }

        /// <summary>
        /// Assigned by the caller and passed into AvailableEnvironments by reference; it stays null
        /// if never set.
        /// </summary>
        public List<PluginEnvironmentInformationDTO> Environments { get; set; }
    }
}
