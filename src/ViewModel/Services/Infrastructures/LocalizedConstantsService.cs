/*
 * Serves localized interface strings for the current display locale, with one read-only property
 * per string and all of them backed by a single resource set. Nearly every getter calls the
 * private Resource helper. Its CallerMemberName parameter turns the getter's own property name
 * into the lookup key, so a property's name and its resource key must stay identical.
 * LocalizedConstantResources supplies the set and reloads it whenever the globalization service's
 * display locale no longer matches, unless ResetResources has pinned a set chosen by the caller.
 * LoadPluginStringResources adds plugin entries to that same set, and GetMessageBundle resolves
 * one more service from the locator the first time it runs.
 */
using System;
using System.Collections.Generic;
using Workstation.i18N;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.Utils;
using System.Runtime.CompilerServices;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.Infrastructures
{
    /// <summary>
    /// Holds one cached resource set and a flag that says whether the set came from outside. The
    /// string properties read through this cache, so the first string read after a locale change
    /// reloads the set for all of them at once.
    /// </summary>
    public class LocalizedConstantsService : ILocalizedConstantsService
    {
        /// <summary>
        /// Source of DisplayLocale. LocalizedConstantResources, LoadPluginStringResources and
        /// GetMessageBundle read it, and the GlobalizationService property hands it out unchanged.
        /// </summary>
        private readonly IGlobalizationService _globalizationService;
        /// <summary>
        /// Backing store for the lazily resolved _OnetierSingleInstance. It stays null until
        /// GetMessageBundle first runs, and nothing else in this class reads it.
        /// </summary>
        IOnetierSingleInstance _onetierSingleInstance;

        /// <summary>
        /// Supplies Name. ApplicationName returns it, and the formatted properties pass it as their
        /// single format argument.
        /// </summary>
        readonly IApplicationData _applicationData;
        /// <summary>
        /// Used only to resolve IOnetierSingleInstance on demand, never during construction.
        /// </summary>
        readonly IWorkstationServiceLocator _serviceLocator;

        /// <summary>
        /// The cached resource set. In automatic mode it is replaced whenever it is null or was
        /// built for another locale. In explicit mode it holds whatever ResetResources received,
        /// including null.
        /// </summary>
        ILocalizedResources _localizedResources = null;
        /// <summary>
        /// Switches LocalizedConstantResources from following the locale to returning
        /// _localizedResources as it is. Only ResetResources sets this flag, and nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool _isResourcesSetExplicitly = false;

        /// <summary>
        /// Only stores the dependencies and loads no resource set. The first read of
        /// LocalizedConstantResources does the initial load, and until then _localizedResources is
        /// null.
        /// </summary>
        public LocalizedConstantsService(IGlobalizationService globalizationService, IApplicationData applicationData, IWorkstationServiceLocator serviceLocator)
        {
            _globalizationService = globalizationService;
            _applicationData = applicationData;
            _serviceLocator = serviceLocator;
        }

        /// <summary>
        /// Asks the service locator for IOnetierSingleInstance on first access and caches the
        /// result in the field. Because the null-coalescing assignment runs only while the field is
        /// null, later calls reuse the same resolved object.
        /// </summary>
        private IOnetierSingleInstance _OnetierSingleInstance => _onetierSingleInstance ?? (_onetierSingleInstance = _serviceLocator.GetInstance<IOnetierSingleInstance>());

        /// <summary>
        /// Returns the resource set that every Resource lookup uses. Example: a set is cached for
        /// en-US and DisplayLocale changes to fr-FR. IsResourcesOf then returns false, so the
        /// getter fetches the fr-FR set, caches it in _localizedResources and returns it.
        /// </summary>
        public ILocalizedResources LocalizedConstantResources
        {
            get
            {
                // Explicit mode takes precedence over the locale check. After ResetResources, the
                // caller's set comes back even if the display locale has changed since, and a null
                // passed there comes back as null.
                if (_isResourcesSetExplicitly)
                {
                    return _localizedResources;
                }
                else
                {
                    // Reloads when the cache is null (first use) or was built for another locale.
                    // Otherwise the cached instance is returned unchanged, together with any
                    // plugin entries already written into it.
                    if ( _localizedResources == null || !_localizedResources.IsResourcesOf(this._globalizationService.DisplayLocale))
                    {
                        // This getter never adds plugin entries itself. They reach a freshly
                        // fetched set only when LoadPluginStringResources writes them in.
                        _localizedResources = Workstation.i18N.LocalizedResources.GetLocalizedResources(this._globalizationService.DisplayLocale);
                    }
                    return _localizedResources;
                } 
            }
        }

        /// <summary>
        /// Adds the strings of every enabled plugin package, in the current display locale, to the
        /// resource set that LocalizedConstantResources returns. Each key is the package key followed directly by the
        /// entry key, with no separator. For example, package "Sales" with entry "Title" becomes
        /// "SalesTitle". A null manager or a null package dictionary leaves the set unchanged, and
        /// the method returns it as it is.
        /// </summary>
        public ILocalizedResources LoadPluginStringResources(IPluginManager pluginManager)
        {
            // The null-conditional lets a null manager skip straight to the final return, leaving
            // the cached set untouched. The manager is used again inside the loop, which runs only
            // when this read produced a dictionary, so it is non-null there.
            Dictionary<string, PluginPackageDTO> packages = pluginManager?.AvailablePackages;
            if (packages != null)
            {
                // Each pair maps a package key to its package DTO. The package key becomes the
                // prefix of every entry this package adds.
                foreach (var package in packages)
                {
                    // Disabled packages contribute nothing, and their strings are not even
                    // extracted.
                    if (package.Value.IsEnabled)
                    {
                        // Extraction uses the current DisplayLocale, the same locale
                        // LocalizedConstantResources checks. The entries therefore land in the set
                        // that matches that locale.
                        List<PluginStringEntryDTO> pluginStrings = pluginManager.ExtractStringResources(package.Value, this._globalizationService.DisplayLocale);
                        {
                            foreach (PluginStringEntryDTO stringEntry in pluginStrings)
                            {
                                // Skips an entry that is null, or whose key or value is null,
                                // empty or whitespace only. The null-conditional on Key handles a
                                // null entry before Value is read.
                                if (!string.IsNullOrWhiteSpace(stringEntry?.Key) && !string.IsNullOrWhiteSpace(stringEntry.Value))
                                {
                                    // Writes through LocalizedConstantResources, so the set for
                                    // the current display locale is loaded first if needed.
                                    this.LocalizedConstantResources.AddResource($"{package.Key}{stringEntry.Key}", $"{stringEntry.Value}");
                                }
                            }
                        }
                    }
                }
            }
            // Returns the field, not the property, so no reload happens here. When at least one
            // entry was written, this is the set those entries went into. When none were, it can
            // still be null if the set was never loaded and ResetResources was never called.
            return _localizedResources;
        }

        /// <summary>
        /// Pins a set chosen by the caller. From now on LocalizedConstantResources returns exactly
        /// this object and ignores locale changes. A later call replaces it, but nothing returns
        /// the service to locale-following mode.
        /// </summary>
        public void ResetResources(ILocalizedResources localizedResources)
        {
            _isResourcesSetExplicitly = true;
            this._localizedResources = localizedResources;
        }

        /// <summary>
        /// Looks up the enum's localization key in the current set and falls back to the enum's own
        /// description when that key is absent.
        /// </summary>
        public string GetLocalizedEnumDescription(Enum enumValue)
        {
            string localizedKey = enumValue.GetLocalizationKey();
            // Comparing with true sends a null set, a null Resources dictionary or a missing key
            // to the fallback branch instead of throwing. The property is read here and again on
            // the next line, and each read runs the locale check.
            if (this.LocalizedConstantResources?.Resources?.ContainsKey(localizedKey) == true)
            {
                // Reads through the set's indexer, the same access path the string properties use,
                // rather than through the Resources dictionary tested above.
                return this.LocalizedConstantResources[localizedKey];
            }
            return enumValue.GetDescription();
        }

        /// <summary>
        /// Unlike the other lookups, this one reads the cached field directly and never triggers a
        /// load or a locale check. It returns null until LocalizedConstantResources or
        /// ResetResources has filled the field. If the display locale changed after the last
        /// property read, it can return text from the earlier locale.
        /// </summary>
        public string GetLocalizedDescription(string key)
        {
            // A null set, a null Resources dictionary or a missing key all give null here. No
            // fallback text is produced, unlike GetLocalizedEnumDescription.
            if (this._localizedResources?.Resources?.ContainsKey(key)==true)
            {
                return this._localizedResources.Resources[key];
            }
            return null;
        }

        /// <summary>
        /// Asks the lazily resolved single-instance service for a message bundle and passes the
        /// display locale's LCID as both integer arguments.
        /// </summary>
        public string GetMessageBundle()
        {
            // Both ids come from the same DisplayLocale, so they are equal. For an en-US display
            // locale each would be 1033.
            int localeId = _globalizationService.DisplayLocale.LCID;
            int localeId2 = _globalizationService.DisplayLocale.LCID;
            // The first call resolves IOnetierSingleInstance through the service locator, and
            // later calls reuse the cached instance.
            return _OnetierSingleInstance.GetMessageBundle(localeId, localeId2);
        }

        /// <summary>
        /// Exposes the same service this instance reads DisplayLocale from. Whatever locale callers
        /// see through it is the locale the next lookup here compares against.
        /// </summary>
        public IGlobalizationService GlobalizationService
        {
            get { return this._globalizationService; }
        }

        /// <summary>
        /// Read on every call and never cached, so the formatted properties below pick up the
        /// current name each time they are read.
        /// </summary>
        public string ApplicationName
        {
            get { return _applicationData.Name; }
        }

        #region Menu
        /// <summary>
        /// Each menu getter passes no argument, so CallerMemberName supplies the property name and
        /// MANAGE looks up the key "MANAGE". Renaming a property changes its key, so the resource
        /// entry needs the same new name.
        /// </summary>
        public string MANAGE
        {
            get
            {
                // A bare Resource() binds to the single-parameter overload, because the params
                // overload would apply only in its expanded form. The result is the stored text as
                // it is, never passed through String.Format.
                return Resource();
            }
        }

        /// <summary>
        /// DOCUMENTS and Documents_TITLE are separate keys that differ by more than case. Each
        /// getter reads only its own entry.
        /// </summary>
        public string DOCUMENTS
        {
            get
            {
                return Resource();
            }
        }

        public string MY_LIBRARY
        {
            get
            {
                return Resource();
            }
        }

        public string RESOURCES
        {
            get
            {
                return Resource();
            }
        }

        public string OTHER
        {
            get
            {
                return Resource();
            }
        }

        public string REST_ENVIRONMENT_GROUP_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string CLOUD_ENVIRONMENT_GROUP_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECT_TO_NEW_ENVIRONMENT
        {
            get
            {
                return Resource();
            }
        }

        public string CREATE_NEW_CLOUD_ENVIRONMENT
        {
            get
            {
                return Resource();
            }
        }

        public string MY_PERSONAL_OBJECTS_FOLDER
        {
            get
            {
                return Resource();
            }
        }

        public string PROJECT_BUILDER_FOLDER
        {
            get
            {
                return Resource();
            }
        }

        public string HIDE
        {
            get
            {
                return Resource();
            }
        }

        public string SHOW
        {
            get
            {
                return Resource();
            }
        }

        public string FILEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ENVIRONMENT_MENU_GROUP
        {
            get
            {
                return Resource();
            }
        }

        public string EDITENVIRONMENTMENU
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Mixed-case names are used as keys exactly as written, so this getter looks up
        /// "UpdateProjectSelectionMenu". Casing style varies across this class, but each key
        /// follows its own property.
        /// </summary>
        public string UpdateProjectSelectionMenu
        {
            get
            {
                return Resource();
            }
        }
        public string UpdateProjectSelectionFailed
        {
            get
            {
                return Resource();
            }
        }


        public string REMOVEENVIRONMENTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ADDENVIRONMENTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ConnectToConsulMenu
        {
            get
            {
                return Resource();
            }
        }
        public string DisconnectMenu
        {
            get
            {
                return Resource();
            }
        }
        public string ExitMaintenanceModeMenu
        {
            get
            {
                return Resource();
            }
        }
        public string NEWDOSSIERMENU
        {
            get
            {
                return Resource();
            }
        }

        public string NewHyperCardMenu
        {
            get
            {
                return Resource();
            }
        }

        public string NEWCHARTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string NEWGRIDMENU
        {
            get
            {
                return Resource();
            }
        }

        public string NEWDATASETMENU
        {
            get
            {
                return Resource();
            }
        }

        public string NEWFOLDERMENU
        {
            get
            {
                return Resource();
            }
        }

        public string NEWFOLDER_FROMOBJ_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string NEWFOLDER_FROMITEMS_MENU
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Naming the args argument selects the params overload. The text stored under
        /// "NEWWORKSTATIONMENU" goes to String.Format with ApplicationName as argument {0}.
        /// Example: a stored "New {0}" with the application name "Demo" gives "New Demo".
        /// </summary>
        public string NEWWORKSTATIONMENU
        {
            get
            {
                // The argument has to be named. A positional Resource(ApplicationName) would bind
                // to the first overload and use the application name itself as the lookup key.
                // Only one argument is supplied, so a stored template that refers to {1} or higher
                // makes String.Format throw FormatException, and literal braces must be doubled.
                return Resource( args: ApplicationName);
            }
        }

        public string NEWAPPLICATIONMENU
        {
            get
            {
                return Resource();
            }
        }

        public string OPENLOCALDOSSIERMENU
        {
            get
            {
                return Resource();
            }
        }

        public string GETINFOMENU
        {
            get
            {
                return Resource();
            }
        }

        public string COPYTOMENU
        {
            get
            {
                return Resource();
            }
        }

        public string MOVEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string RENAMEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string DELETEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string OPENMENU
        {
            get
            {
                return Resource();
            }
        }

        public string OpenDossierInPauseModeMenu
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// OpenInBrowserMenuText, OpenInBrowser and VIEW_IN_BROWSER_MENU are three separate keys.
        /// Editing one resource entry leaves the other two properties unchanged.
        /// </summary>
        public string OpenInBrowserMenuText
        {
            get
            {
                return Resource();
            }
        }

        public string RemoveFromLibraryMenuText
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// CLOSEWINDOWMENU, CloseText and CloseTooltip each resolve their own key. None of them
        /// falls back to another.
        /// </summary>
        public string CLOSEWINDOWMENU
        {
            get
            {
                return Resource();
            }
        }

        public string CloseText
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Formatted like NEWWORKSTATIONMENU, and ApplicationName is read fresh at each access. A
        /// change to the application name therefore shows up in the next read without reloading the
        /// resource set.
        /// </summary>
        public string QUITMENU
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        public string EXIT_MENU_GROUP
        {
            get
            {
                return Resource();
            }
        }

        public string CopyLink
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Copy, COPIED, COPYMENU, COPYTOMENU and CopyLink are five separate keys, and each getter
        /// reads only its own.
        /// </summary>
        public string Copy
        {
            get
            {
                return Resource();
            }
        }

        public string COPIED
        {
            get
            {
                return Resource();
            }
        }

        public string NEWDOSSIER_FROM_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string SHARE_OBJECT_MENU_GROUP
        {
            get
            {
                return Resource();
            }
        }

        public string GET_LINK_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string SEND_TO_LIBRARIES_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string LibraryAccessMenu
        {
            get
            {
                return Resource();
            }
        }

        public string MANAGE_SECURITY_ACCESS_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string DOWNLOAD_EVRELOR_FILE_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string SHARE_OBJECT_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string EXPORT_TO_PDF
        {
            get
            {
                return Resource();
            }
        }

        public string CERTIFY
        {
            get
            {
                return Resource();
            }
        }
        public string DECERTIFY
        {
            get
            {
                return Resource();
            }
        }

        public string NEWDOSSIER_FROM_CLIENT_OBJECT_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string NewHyperCardFromDatasetMenu
        {
            get
            {
                return Resource();
            }
        }

        public string NEWDOSSIER_FROM_CLIENT_OBJECT_COUNTS_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string EDIT_DATASET_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string REFRESH_DATASET_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string SCHEDULE_DATASET_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string OpenScriptMenu
        {
            get
            {
                return Resource();
            }
        }

        public string DownloadScriptMenu
        {
            get
            {
                return Resource();
            }
        }

        public string UploadScriptMenu
        {
            get
            {
                return Resource();
            }
        }

        public string DownloadScriptFailed
        {
            get
            {
                return Resource();
            }
        }

        public string OpenScriptFailed
        {
            get
            {
                return Resource();
            }
        }

        public string UnknownFileExtension
        {
            get
            {
                return Resource();
            }
        }

        public string GetScriptContentFailed
        {
            get
            {
                return Resource();
            }
        }

        public string SaveScriptContentFailed
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// The edit-menu block follows the same rule: every key equals its property name, with no
        /// shared prefix added.
        /// </summary>
        public string EDITMENU
        {
            get
            {
                return Resource();
            }
        }

        public string COPYMENU
        {
            get
            {
                return Resource();
            }
        }

        public string PASTEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string SELECTALLMENU
        {
            get
            {
                return Resource();
            }
        }

        public string INSERTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string BROWSEOBJECTS_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string InsertDatasetMenu
        {
            get
            {
                return Resource();
            }
        }

        public string ImportNewDatasetMenu
        {
            get
            {
                return Resource();
            }
        }

        public string ImportExistingDatasetMenu
        {
            get
            {
                return Resource();
            }
        }

        public string ImportExistingObjectMenu
        {
            get
            {
                return Resource();
            }
        }
        public string FORMATMENU
        {
            get
            {
                return Resource();
            }
        }

        public string VIEWMENU
        {
            get
            {
                return Resource();
            }
        }

        public string SMARTMODEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string FOLDERMODEMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ASICONSMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ASLISTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string ARRANGEBYMENU
        {
            get
            {
                return Resource();
            }
        }

        public string SORTBYMENU
        {
            get
            {
                return Resource();
            }
        }

        public string WINDOWMENU
        {
            get
            {
                return Resource();
            }
        }

        public string BRINGFRONTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string HELPMENU
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// One of the Menu-region properties that formats with ApplicationName. The rest of that
        /// region returns stored text unchanged.
        /// </summary>
        public string DOWNLOAD_R_MENU
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        /// <summary>
        /// Formatted with ApplicationName, so its stored template follows the single-argument rule
        /// noted on NEWWORKSTATIONMENU.
        /// </summary>
        public string ONLINEHELPMENU
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        public string OnlinePrivacyMenu
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Formatted with ApplicationName. Its stored template is independent of
        /// AboutWindowTitleFormat, which is returned unformatted.
        /// </summary>
        public string ABOUTWORKSTATIONMENU
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        public string DossierHelpMenu
        {
            get
            {
                return Resource();
            }
        }
        #endregion

        /// <summary>
        /// The region directive has no effect on lookup. Properties outside the Menu region derive
        /// their keys in exactly the same way.
        /// </summary>
        public string ITEMS_SELECTED_INFO
        {
            get
            {
                return Resource();
            }
        }

        public string SIGNINMENU
        {
            get
            {
                return Resource();
            }
        }

        public string SIGNOUTMENU
        {
            get
            {
                return Resource();
            }
        }

        public string START_CLOUD_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string STOP_CLOUD_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string RESTART_CLOUD_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string TERMINATE_CLOUD_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string CLOUD_ENVIRONMENT_MANAGEMENT_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string DOSSIER_PROPERTIES_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string DOSSIER_FORMATTING_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string CreateNewPaletteMenu
        {
            get
            {
                return Resource();
            }
        }
        public string CustomPalettesMenu
        {
            get
            {
                return Resource();
            }
        }

        public string CustomThemesMenu
        {
            get
            {
                return Resource();
            }
        }

        public string DOSSIER_DEFAULT_THEME_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string DossierLightThemeMenu
        {
            get
            {
                return Resource();
            }
        }
        public string DOSSIER_DARK_THEME_MENU
        {
            get
            {
                return Resource();
            }
        }


        public string TOOLS_MENU
        {
            get
            {
                return Resource();
            }
        }

        public string VizBuilderMenu
        {
            get
            {
                return Resource();
            }
        }

        public string VizBuilderTitle
        {
            get
            {
                return Resource();
            }
        }

        public string SORTBY_CONTROL_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string ARRANGEBY_CONTROL_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string ADVANCED_ACL_MANAGEMENT_TITLE
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// DeleteObjectWarning and DELETE_OBJECTS_WARNING are distinct keys. Each returns its own
        /// stored text, whatever the number of items the caller is handling.
        /// </summary>
        public string DeleteObjectWarning
        {
            get
            {
                return Resource();
            }
        }

        public string DELETE_OBJECTS_WARNING
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Returned as stored. Any count or placeholder the text carries is left for the caller to
        /// fill, because no arguments are passed here.
        /// </summary>
        public string CLOUD_ENVIRONMENT_EXPIRED_DAYS_LEFT
        {
            get
            {
                return Resource();
            }
        }

        public string CLOUD_ENVIRONMENT_WILL_EXPIRE_TODAY
        {
            get
            {
                return Resource();
            }
        }

        public string CLOUD_ENVIRONMENT_WILL_EXPIRE_ONEHOUR
        {
            get
            {
                return Resource();
            }
        }
        public string CLOUD_ENVIRONMENT_EXPIRED_ONEHOUR
        {
            get
            {
                return Resource();
            }
        }

        public string CLOUD_ENVIRONMENT_EXPIRED_TODAY
        {
            get
            {
                return Resource();
            }
        }
        public string CLOUD_ENVIRONMENT_EXPIRED_ONEDAY_AGO
        {
            get
            {
                return Resource();
            }
        }
        public string CLOUD_ENVIRONMENT_EXPIRED_AGO
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// NEWDOSSIER_DEFAULT_NAME and UNTITLEDDOSSIER_NAME are looked up separately, so the same
        /// locale can give them different texts.
        /// </summary>
        public string NEWDOSSIER_DEFAULT_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string NEWFOLDER_DEFAULT_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string UNTITLEDDOSSIER_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string EDITOR_WINDOW_NAME
        {
            get
            {
                return Resource();
            }
        }

        public string NEWDATASET_DEFAULT_NAME
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Like the other getters, this one runs the locale check before its lookup. A prompt read
        /// right after a locale switch comes from the new set.
        /// </summary>
        public string PROMPT_USER_SAVECHANGES_BEFORE_CLOSEDOSSIER
        {
            get
            {
                return Resource();
            }
        }

        public string PromptUserChangesInPauseMode
        {
            get
            {
                return Resource();
            }
        }
        public string PromptUserSaveDossierMessageTitle
        {
            get
            {
                return Resource();
            }
        }
        public string PromptUserSaveAsBeforeCloseEVRELOR
        {
            get
            {
                return Resource();
            }
        }
        public string ConfirmDiscardChangesBeforeCloseEVRELOR
        {
            get
            {
                return Resource();
            }
        }
        public string PromptUserSaveChangesBeforeDownloadEVRELOR
        {
            get
            {
                return Resource();
            }
        }
        public string PromptUserSaveChangesBeforeSendToLibrary
        {
            get
            {
                return Resource();
            }
        }

        public string DownloadCompleted
        {
            get
            {
                return Resource();
            }
        }

        public string GENERAL_SELECT_DATASET_DIALOG_WARNING
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// ERROR_CAPTION and WARNING_CAPTION come from the resource set, but INFO_CAPTION does not,
        /// so the three captions do not share a source.
        /// </summary>
        public string ERROR_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string SelectFileDialogCaption
        {
            get
            {
                return Resource();
            }
        }

        public string WARNING_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Bypasses the resource set entirely and returns the application name. This caption never
        /// changes with the display locale, and reading it never triggers a load.
        /// </summary>
        public string INFO_CAPTION
        {
            get
            {
                // Reading ApplicationName here does no locale check, unlike every Resource-based
                // getter.
                return this.ApplicationName;
            }
        }

        public string UNKNOWN
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Formatted with ApplicationName as its only argument. No URL or other value is
        /// substituted here, so any further detail has to be added by the caller.
        /// </summary>
        public string OPEN_EXTERNAL_URL_CONFIRMATION
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        /// <summary>
        /// Formatted the same way as OPEN_EXTERNAL_URL_CONFIRMATION, but through its own key.
        /// </summary>
        public string OPEN_EXTERNAL_INVALID_URL_FAILED
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        public string DoNotShowThisMessage
        {
            get
            {
                return Resource();
            }
        }

        public string Unlimited
        {
            get
            {
                return Resource();
            }
        }

        public string DefaultQuota
        {
            get
            {
                return Resource();
            }
        }

        public string OpenInBrowser
        {
            get
            {
                return Resource();
            }
        }

        public string INVALID_EMPTY_URL_ERROR
        {
            get
            {
                return Resource();
            }
        }

        public string URL_CANNOT_CONNECTED
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// OK_BUTTON_CAPTION and OKText are separate keys, so a translation changed under one does
        /// not affect the other.
        /// </summary>
        public string OK_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string CANCEL_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string MOVETO_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string COPYTO_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string SAVE_PUBLISH_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        public string INSERT_DOSSIER_BUTTON_CAPTION
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// LocalFilesProjectName and LOCAL_FILE_ENVIRONMENT_NAME resolve separate keys.
        /// </summary>
        public string LocalFilesProjectName
        {
            get
            {
                return Resource();
            }
        }

        #region Environment Loading Errors

        public string LOCAL_FILE_ENVIRONMENT_NAME
        {
            // The single-line getter behaves exactly like the expanded ones. CallerMemberName
            // still yields "LOCAL_FILE_ENVIRONMENT_NAME".
            get { return Resource(); }
        }


        public string FAILED_DOWNLOAD_FILE
        {
            get
            {
                return Resource();
            }
        }

        #endregion

        /// <summary>
        /// Sits after the region end. The region markers group source text only and do not affect
        /// lookup.
        /// </summary>
        public string CONNECTION_ERROR_TITLE
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTION_INVALID
        {
            get
            {
                return Resource();
            }
        }



        public string CONNECTION_CLEAN_CACHE_CONFIRMATION
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTION_INVALID_CREDENTIALS
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTION_INVALID_ISERVER
        {
            get
            {
                return Resource();
            }
        }
        public string CONNECTION_INVALID_REST_SERVER
        {
            get
            {
                return Resource();
            }
        }
        public string CONNECTION_NOT_SUPPORTED_REST_SERVER
        {
            get
            {
                return Resource();
            }
        }
        public string ConnectionInvalidAlreadyFound
        {
            get
            {
                return Resource();
            }
        }

        public string ConnectingEnvironmentNotFound
        {
            get
            {
                return Resource();
            }
        }
        public string CantConnectToLibrary
        {
            get
            {
                return Resource();
            }
        }

        public string LibraryServerOutdated
        {
            get
            {
                return Resource();
            }
        }
        public string LibraryServerOutdatedWithVersion
        {
            get
            {
                return Resource();
            }
        }

        public string LibraryServerOutdatedDetail
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTION_INVALID_ENVIRONMENTNAME_ALREADY_FOUND
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Returns the application name and does not read its own resource key. A
        /// "CONNECTION_WELCOME_TITLE" entry in the set would go unused by this property.
        /// </summary>
        public string CONNECTION_WELCOME_TITLE
        {
            get
            {
                return ApplicationName;
            }
        }

        public string CONNECTION_NEW_ENV_TITLE
        {
            get
            {
                return Resource();
            }
        }

        public string CONNECTION_EDIT_ENV_TITLE
        {
            get
            {
                return Resource();
            }
        }



        public string CANNOT_CONNECT_GETTING_STARTED_PAGE
        {
            get
            {
                return Resource();
            }
        }

        public string USER_NAME_INVALID_MESSAGE
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// CHANGED_PASSWORDS_DO_NOT_MATCH and PASSWORDS_DO_NOT_MATCH are different keys, each read
        /// by its own property.
        /// </summary>
        public string CHANGED_PASSWORDS_DO_NOT_MATCH
        {
            get
            {
                return Resource();
            }
        }

        public string LOAD_MSTRC_FILE_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string INVALID_ENVIRONMENT_SERVER_URL_ERROR
        {
            get
            {
                return Resource();
            }
        }

        public string GET_LINK_FOR
        {
            get
            {
                return Resource();
            }
        }

        public string LOGIN_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string RESET_SECURITY_CLOUD_PASSWORD_FAILED
        {
            get
            {
                return Resource();
            }
        }


        public string RESET_PASSWORD_FAILED_INVALID_EMAIL
        {
            get
            {
                return Resource();
            }
        }

        public string RESET_SECURITY_CLOUD_PASSWORD_SUCCESS
        {
            get
            {
                return Resource();
            }
        }

        public string LOAD_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string START_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string STOP_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string RESTART_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string TERMINATE_SECURITY_CLOUD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string TerminateCloudConfirmation
        {
            get
            {
                return Resource();
            }
        }


        public string FORGOT_PASSWORD_INVALID_EMAIL_MESSAGE
        {
            get
            {
                return Resource();
            }
        }

        public string CANNOT_GETBINARY_WHILE_DISCONNECTED
        {
            get
            {
                return Resource();
            }
        }

        public string CANNOT_GETBINARY_WHILE_CONFLICT
        {
            get
            {
                return Resource();
            }
        }

        public string CANNOT_GETBINARY_WHILE_PROCESSING
        {
            get
            {
                return Resource();
            }
        }

        public string CANNOT_GETBINARY_FOR_INSERT
        {
            get
            {
                return Resource();
            }
        }

        public string CONFIRM_REPLACE_OBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string EXISTING_OBJECT_FOUND
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_OBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_MULTIPLE_OBJECTS
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_MULTIPLE_OBJECTS_DIFF_ENV
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_NEEDS_SAVE
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_OBJECT_GENERIC
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_INSERT_INVALID_OBJECT_DETAIL
        {
            get
            {
                return Resource();
            }
        }

        public string LOAD_DESKTOP_DLL_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_SAVE_OBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string SAVE_ARGUMENTS_MISSING
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Formatted with ApplicationName. Only the application name is substituted, and no object
        /// name is passed.
        /// </summary>
        public string CANNOT_PUBLISH_SELECTED_DOSSIER
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }
        public string INVALID_LOCALFILE_TO_PUBLISH
        {
            get
            {
                return Resource();
            }
        }

        public string DO_MANIPULATION_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string ERROR_OPENING_EDITOR_OBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string ERROR_OPENING_VIZ_BUILDER
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Formatted with ApplicationName, and the single-argument limit applies to its stored
        /// template.
        /// </summary>
        public string NO_AVAILABLE_ENVIRONMENT
        {
            get
            {
                return Resource( args: ApplicationName);
            }
        }

        public string FOLDER_CREATION_NOT_SUPPORTED
        {
            get
            {
                return Resource();
            }
        }

        public string FOLDER_CREATION_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string PASTE_OBJECT_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string RENAME_OBJECT_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string MOVE_OBJECT_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string DELETE_OBJECT_FAILED
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// LOAD_OBJECTS_FAILED and RECOMMENDATION_LOAD_OBJECTS_FAILED are separate keys, so neither
        /// serves as a fallback for the other.
        /// </summary>
        public string LOAD_OBJECTS_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string LOAD_OBJECT_TELEMETRY_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string LOAD_LICENSE_TELEMETRY_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string LoadDataFailed
        {
            get
            {
                return Resource();
            }
        }
        public string PlatformAnalyticsProjectNotFound
        {
            get
            {
                return Resource();
            }
        }

        public string CONFIRMATION_BEFORE_OVERWRITE_WARNING
        {
            get
            {
                return Resource();
            }
        }

        public string KEEP_SERVER_VERSION
        {
            get
            {
                return Resource();
            }
        }

        public string KEEP_BOTH_VERSION
        {
            get
            {
                return Resource();
            }
        }

        public string CHANGE_CERTIFICATION_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string INSUFFICIENT_CERTIFICATION_PRIVILEGE
        {
            get
            {
                return Resource();
            }
        }

        public string ERROR_GENERIC
        {
            get
            {
                return Resource();
            }
        }

        public string ERROR_COULD_NOT_UPDATE_VIEW
        {
            get
            {
                return Resource();
            }
        }

        public string CANNOT_CONNECT_WHILE_PROVISIONING
        {
            get
            {
                return Resource();
            }
        }

        public string TRY_OPEN_RSD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string TRY_OPEN_DOSSIER_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string CHANGE_COVERPAGE_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string TRY_COPY_LINK_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string FAILED_GET_FULL_OBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string INVALID_USER_OR_GROUP
        {
            get
            {
                return Resource();
            }
        }

        public string OpenObjectEditorFailed
        {
            get
            {
                return Resource();
            }

        }

        public string LoadAppAccessInfoFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetCacheGoverningFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetDataQuotaFailed
        {
            get
            {
                return Resource();
            }
        }

        public string ServerSettingNotExist
        {
            get
            {
                return Resource();
            }
        }

        public string ProjectSettingNotExist
        {
            get
            {
                return Resource();
            }
        }

        public string InvalidIntegerText
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Despite the Format suffix, this is read with no arguments, so the stored text is
        /// returned without String.Format. A caller that substitutes values into it must format it
        /// itself.
        /// </summary>
        public string MaxMemoryExceedTextFormat
        {
            get
            {
                return Resource();
            }
        }

        public string CacheFormatParseFailed
        {
            get
            {
                return Resource();
            }
        }

        public string UpdateCacheGoverningFailed
        {
            get
            {
                return Resource();
            }
        }

        public string UpdateDataEngineVersionFailed
        {
            get
            {
                return Resource();
            }
        }

        public string InvalidQuotaSizeText
        {
            get
            {
                return Resource();
            }
        }

        public string UpdateQuotaSettingFailed
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// String is the same type as string. The capitalized spelling changes nothing about how
        /// the key is derived.
        /// </summary>
        public String FAILED_TO_ADD_TRUSTEE
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_DATASET_INFO
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_DATASET_INFO_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_DATAPREP_INFO
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_DATAPREP_INFO_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_APPLICATION_INFO
        {
            get
            {
                return Resource();
            }
        }
        public String CANNOT_CREATE_APPLICATION_INFO_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public String APPLICATION_NAME_EMPTY
        {
            get
            {
                return Resource();
            }
        }
        public String APPLICATION_NAME_EXISTS
        {
            get
            {
                return Resource();
            }
        }
        public String CREATE_APPLICATION_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public String FIND_APPLICATION_FAILED
        {
            get
            {
                return Resource();
            }
        }


        /// <summary>
        /// The info text and its Detail counterpart are two lookups. Each one runs the locale
        /// check, so both must exist under their own names.
        /// </summary>
        public String CannotCreateHyperCardInfo
        {
            get
            {
                return Resource();
            }
        }

        public String CannotCreateHyperCardInfoDetail
        {
            get
            {
                return Resource();
            }
        }
        public String CannotEditHyperCardInfo
        {
            get
            {
                return Resource();
            }
        }
        public String CannotEditHyperCardInfoDetail
        {
            get
            {
                return Resource();
            }
        }

        public String FAILED_PROPERTIES_UPDATE
        {
            get
            {
                return Resource();
            }
        }
        public String FAILED_UPDATE_ACL_WITHOUT_CHANGE
        {
            get
            {
                return Resource();
            }
        }
        public String COPY_TO_CLIPBOARD_FAILURE
        {
            get
            {
                return Resource();
            }
        }
        public String INVALID_TAB_CONTROL_INDEX
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_SOURCE_OBJECT
        {
            get
            {
                return Resource();
            }
        }
        public string ArgumentsMissingAdditional
        {
            get
            {
                return Resource();
            }
        }
        public string PUBLISH_ARGUMENTS_MISSING
        {
            get
            {
                return Resource();
            }
        }
        public string PUBLISH_OBJECTS_ENVIRONMENT_DIFFERENT
        {
            get
            {
                return Resource();
            }
        }
        public string PUBLISH_OBJECTS_EXCEED_MAX
        {
            get
            {
                return Resource();
            }
        }
        public string PUBLISH_OBJECTS_NO_DOSSIERS
        {
            get
            {
                return Resource();
            }
        }
        public string PUBLISH_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string UNPUBLISH_SUCCEED
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Returned unformatted like MaxMemoryExceedTextFormat. No values are substituted inside
        /// this class.
        /// </summary>
        public string UnpublishObjectFailedFormat
        {
            get
            {
                return Resource();
            }
        }
        public string GET_PUBLISHINFO_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SEND_PUBLISH_EMAIL
        {
            get
            {
                return Resource();
            }
        }

        public string TRY_SET_CLIPBOARD_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public string SEND_TO_LIBRARIES_FAILED
        {
            get
            {
                return Resource();
            }
        }

        public String GENERAL_MERGE_DATASET_WARNING
        {
            get
            {
                return Resource();
            }
        }
        public String NO_DATASET_SELECTED_WARNING
        {
            get
            {
                return Resource();
            }
        }
        public String ONE_DATASET_SELECTED_WARNING
        {
            get
            {
                return Resource();
            }
        }
        public string USER_CANCEL_WARNING
        {
            get
            {
                return Resource();
            }
        }
        public string UNSUPPORTED_OBJECT_SELECTED_WARNING
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_ID_PROVIDED
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_VALUE_PROVIDED
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_ACTION_PROVIDED
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_LIST_PROVIDED
        {
            get
            {
                return Resource();
            }
        }



        /// <summary>
        /// The SortBy and ArrangeBy tooltips form parallel families, for example
        /// ByNameSortByTooltip and ByNameArrangeByTooltip, and every member is its own key.
        /// </summary>
        public string ByNameSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Underscores and mixed case in the name are part of the key, so this property reads
        /// "MyLibrary_NOCONNECTIONBODY".
        /// </summary>
        public string MyLibrary_NOCONNECTIONBODY
        {
            get
            {
                return Resource();
            }
        }
        public string AuthenticationModeStandardTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string BackwardNavTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string EnvironmentNameFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string ProjectSelectionPrompt
        {
            get
            {
                return Resource();
            }
        }
        public string AuthenticationModeLDAPTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ByServerSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string MyLibrary_BODY
        {
            get
            {
                return Resource();
            }
        }
        public string Datasets_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string SearchAnimationText
        {
            get
            {
                return Resource();
            }
        }
        public string PasteImageURLName
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModeText
        {
            get
            {
                return Resource();
            }
        }
        public string PublishFailed_Caption
        {
            get
            {
                return Resource();
            }
        }
        public string ByApplicationArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ManuallyEnterInformationTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ContinueTooltip
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Each AuthModes_Desc_ property maps to its own key. Nothing here chooses one of them from
        /// a mode value, so that choice lies with the caller.
        /// </summary>
        public string AuthModes_Desc_Basic
        {
            get
            {
                return Resource();
            }
        }
        public string DefaultAccessTooltip
        {
            get
            {
                return Resource();
            }
        }

        public string RemoveText
        {
            get
            {
                return Resource();
            }
        }
        public string GenerateConnectionFileConstant
        {
            get
            {
                return Resource();
            }
        }
        public string ByKindSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ForgotPasswordText
        {
            get
            {
                return Resource();
            }
        }
        public string DeleteText
        {
            get
            {
                return Resource();
            }
        }
        public string SelectAFileText
        {
            get
            {
                return Resource();
            }
        }
        public string SelectSampleImageName
        {
            get
            {
                return Resource();
            }
        }
        public string ConnectText
        {
            get
            {
                return Resource();
            }
        }
        public string RememberMeCheckBoxText
        {
            get
            {
                return Resource();
            }
        }
        public string MyLibrary_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string FolderModeTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string Reports_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string SendToUsersLibraryText
        {
            get
            {
                return Resource();
            }
        }
        public string MultipleObjectsTitleText
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_Kerberos
        {
            get
            {
                return Resource();
            }
        }
        public string SaveLocalText
        {
            get
            {
                return Resource();
            }
        }
        public string ByDateModifiedSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ByDateLastOpenedSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// The Permission_ properties are independent lookups as well. Permission_FullControl,
        /// FullControlText and FullControlAccessTooltip resolve three different keys.
        /// </summary>
        public string Permission_Modify
        {
            get
            {
                return Resource();
            }
        }
        public string NoneSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CreatedText
        {
            get
            {
                return Resource();
            }
        }
        public string SignInDialogTopText
        {
            get
            {
                return Resource();
            }
        }
        public string Permission_FullControl
        {
            get
            {
                return Resource();
            }
        }
        public string SaveText
        {
            get
            {
                return Resource();
            }
        }
        public string UnsupportedObjectTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string SmartModeTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CancelTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string DenyAccessTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ProjectSelectionTitle
        {
            get
            {
                return Resource();
            }
        }
        public string PasswordChangeText
        {
            get
            {
                return Resource();
            }
        }
        public string AsListTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ConnectAsText
        {
            get
            {
                return Resource();
            }
        }
        public string ByConnectionStatusSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string OwnerText
        {
            get
            {
                return Resource();
            }
        }
        public string LocationText
        {
            get
            {
                return Resource();
            }
        }
        public string SearchBoxTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string NoAccountText
        {
            get
            {
                return Resource();
            }
        }
        public string CustomAccessTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_USHER
        {
            get
            {
                return Resource();
            }
        }
        public string ModifiedText
        {
            get
            {
                return Resource();
            }
        }

        // Data Engine setting
        public string DataEngineVersionText
        {
            // The comment above the declaration marks a group, but the key is still only the
            // property name, "DataEngineVersionText".
            get
            {
                return Resource();
            }
        }

        public string FailedToLoadDataEngineVersionText
        {
            get
            {
                return Resource();
            }
        }

        public string NoPrivilegeForAction
        {
            get
            {
                return Resource();
            }
        }

        public string DataEngineVersionTooltipText
        {
            get
            {
                return Resource();
            }
        }

        public string CurrentVersionText
        {
            get
            {
                return Resource();
            }
        }
        public string SendRestPasswordEmailText
        {
            get
            {
                return Resource();
            }
        }
        public string AsIconsTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string RecentConnectionsText
        {
            get
            {
                return Resource();
            }
        }
        public string UsernameFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string EnvironmentURLFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string Datasets_BODY
        {
            get
            {
                return Resource();
            }
        }
        public string DefaultSearchBoxText
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// The word Format inside the name does not cause formatting. The text comes back as
        /// stored.
        /// </summary>
        public string CertifiedWithFormatText
        {
            get
            {
                return Resource();
            }
        }
        public string ModifyAccessTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_Standard
        {
            get
            {
                return Resource();
            }
        }
        public string Permission_Default
        {
            get
            {
                return Resource();
            }
        }
        public string ByDateCreatedArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string RetypePasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string MaximizeTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_SAML
        {
            get
            {
                return Resource();
            }
        }
        public string Permission_Deny
        {
            get
            {
                return Resource();
            }
        }
        public string VersionText
        {
            get
            {
                return Resource();
            }
        }
        public string NewPasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string FullControlAccessTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CascadePermissionText
        {
            get
            {
                return Resource();
            }
        }
        public string ViewAccessTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CreateNewDossierTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ServerNameText
        {
            get
            {
                return Resource();
            }
        }
        public string PasswordChangeTitle
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Plugin entries share this set, and their keys are the package key joined directly to the
        /// entry key. A package "OK" with an entry "Text" would add "OKText", the key this property
        /// reads, so which text wins depends on how AddResource treats an existing key.
        /// </summary>
        public string OKText
        {
            get
            {
                return Resource();
            }
        }
        public string ByKindArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string ConnectedText
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Dossiers_TITLE, Dossiers_BODY and Dossiers_NEW follow the same naming pattern, but only
        /// the first two read their own keys.
        /// </summary>
        public string Dossiers_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string ByDateLastOpenedArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string RemoveFileTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string Permission_Custom
        {
            get
            {
                return Resource();
            }
        }
        public string ACLSearchUserText
        {
            get
            {
                return Resource();
            }
        }
        public string PropertiesText
        {
            get
            {
                return Resource();
            }
        }
        public string SecurityText
        {
            get
            {
                return Resource();
            }
        }
        public string UsageText
        {
            get
            {
                return Resource();
            }
        }
        public string CertificationStampTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string Publishing_Caption
        {
            get
            {
                return Resource();
            }
        }
        public string ByOwnerSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CompanyWebsiteInfo
        {
            get
            {
                return Resource();
            }
        }
        public string NotesText
        {
            get
            {
                return Resource();
            }
        }
        public string CreateAccountText
        {
            get
            {
                return Resource();
            }
        }
        public string ByNameArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AdvancedText
        {
            get
            {
                return Resource();
            }
        }
        public string ByEnvironmentArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CreateNewDatasetTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string IDText
        {
            get
            {
                return Resource();
            }
        }
        public string FullControlText
        {
            get
            {
                return Resource();
            }
        }
        public string MyLibrary_NOCONNECTIONTITLE
        {
            get
            {
                return Resource();
            }
        }
        public string ForgotPasswordDialogTopText
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// CancelText, CancelTooltip and CANCEL_BUTTON_CAPTION are three lookups, not one shared
        /// value.
        /// </summary>
        public string CancelText
        {
            get
            {
                return Resource();
            }
        }
        public string ByDateModifiedArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// The name is used as it stands, so the resource entry must be stored under
        /// "ByOwnderArrangeByTooltip" for this lookup to find it.
        /// </summary>
        public string ByOwnderArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string DescriptionText
        {
            get
            {
                return Resource();
            }
        }
        public string CoverPageLinkText
        {
            get
            {
                return Resource();
            }
        }
        public string PasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string ContinueText
        {
            get
            {
                return Resource();
            }
        }
        public string DoneText
        {
            get
            {
                return Resource();
            }
        }
        public string DownloadCertificateText
        {
            get
            {
                return Resource();
            }
        }
        public string SendToLibrariesSearchBoxText
        {
            get
            {
                return Resource();
            }
        }
        public string CloseTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string PublishSuccess_Caption
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_Warehouse
        {
            get
            {
                return Resource();
            }
        }
        public string NoUsersFoundText
        {
            get
            {
                return Resource();
            }
        }
        public string NoUserGroupsFoundText
        {
            get
            {
                return Resource();
            }
        }
        public string DescendSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string KindText
        {
            get
            {
                return Resource();
            }
        }
        public string EnterValidEnvironmentURLText
        {
            get
            {
                return Resource();
            }
        }
        public string ServerURLText
        {
            get
            {
                return Resource();
            }
        }
        public string ForwardNavTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string LongDescriptionText
        {
            get
            {
                return Resource();
            }
        }
        public string ByServerStatusSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string MyLibrary_MULTTITLE
        {
            get
            {
                return Resource();
            }
        }
        public string DossierTrademarkTitle
        {
            get
            {
                return Resource();
            }
        }
        public string ByCreatedSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CertifyCheckboxText
        {
            get
            {
                return Resource();
            }
        }
        public string AscendSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string MobileConfigurationURLText
        {
            get
            {
                return Resource();
            }
        }
        public string Permission_View
        {
            get
            {
                return Resource();
            }
        }
        public string Documents_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string MinimizeTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string SelectAFileTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_Trusted
        {
            get
            {
                return Resource();
            }
        }
        public string MyLibrary_GREETING
        {
            get
            {
                return Resource();
            }
        }
        public string AuthModes_Desc_LDAP
        {
            get
            {
                return Resource();
            }
        }
        public string DragAndDropConnectionFileText
        {
            get
            {
                return Resource();
            }
        }
        public string ByProjectSortByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string LoginAuthenticationTitleText
        {
            get
            {
                return Resource();
            }
        }
        public string PortText
        {
            get
            {
                return Resource();
            }
        }
        public string ConnectTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string AddText
        {
            get
            {
                return Resource();
            }
        }
        public string Dossiers_BODY
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Delegates to NEWDOSSIERMENU, so the key used is "NEWDOSSIERMENU", the caller member
        /// inside that getter, not "Dossiers_NEW". Both properties return the same text for the
        /// same resource set.
        /// </summary>
        public string Dossiers_NEW
        {
            get
            {
                return NEWDOSSIERMENU;
            }
        }

        public string NoneArrangeByTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string CommunityText
        {
            get
            {
                return Resource();
            }
        }

        public string GET_USERS_GROUPS_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string GET_SECURITY_ROLES_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string ALL_APPLICATIONS
        {
            get
            {
                return Resource();
            }
        }
        public string InheritedFromSecurityRole
        {
            get
            {
                return Resource();
            }
        }
        public string GET_GROUP_MEMBERS_FAILED
        {
            get
            {
                return Resource();
            }
        }
        public string APPLICATIONS_ACCESS
        {
            get
            {
                return Resource();
            }
        }
        public string NEWUSERMENU
        {
            get
            {
                return Resource();
            }
        }
        public string NEWUSERGROUPMENU
        {
            get
            {
                return Resource();
            }
        }

        public string EditUserOrGroupMenu
        {
            get
            {
                return Resource();
            }
        }
        public string USER_ACTIVITY_MENU
        {
            get
            {
                return Resource();
            }
        }
        public string LOGIN_ID_UNAVAILABLE
        {
            get
            {
                return Resource();
            }
        }
        public string CREATE_NEW_USER_TEXT
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// The user-creation message and its Detail property are read separately. If the locale
        /// changes between the two reads, they can come from different sets.
        /// </summary>
        public string CANNOT_CREATE_NEW_USER
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_CREATE_NEW_USER_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_DELETE_USER
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_DELETE_USER_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SAVE_USER
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SAVE_USER_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string INVALID_ENUM_PROVIDED
        {
            get
            {
                return Resource();
            }
        }
        public string CannotUpdateUserEmailAddress
        {
            get
            {
                return Resource();
            }
        }
        public string CannotCreateUserEmailAddress
        {
            get
            {
                return Resource();
            }
        }
        public string CannotLoadUserEmailAddress
        {
            get
            {
                return Resource();
            }
        }
        public string CreateUserText
        {
            get
            {
                return Resource();
            }
        }
        public string CreateGroupText
        {
            get
            {
                return Resource();
            }
        }
        public string ConfirmPasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string UserMustChangePasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string ActiveUserFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string InvitationEmailNewPasswordFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string AddUserGroupsSearchBoxText
        {
            get
            {
                return Resource();
            }
        }
        public string ApplicationText
        {
            get
            {
                return Resource();
            }
        }
        public string RolesFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string EnvironmentFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string FullNameFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string EmailAddressFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string LoginIDFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string RemoveAccessText
        {
            get
            {
                return Resource();
            }
        }
        public string UsersSearchText
        {
            get
            {
                return Resource();
            }
        }
        public string UserGroupsSearchText
        {
            get
            {
                return Resource();
            }
        }
        public string CreateNewUserorGroupTooltip
        {
            get
            {
                return Resource();
            }
        }
        public string EveryoneGroupToolTip
        {
            get
            {
                return Resource();
            }
        }
        public string DeleteUserText
        {
            get
            {
                return Resource();
            }
        }
        public string DeleteGroupText
        {
            get
            {
                return Resource();
            }
        }
        public string CREATE_NEW_USER_GROUP_TEXT
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_DELETE_USER_GROUP
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_DELETE_USER_GROUP_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_CREATE_NEW_USER_GROUP
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_CREATE_NEW_USER_GROUP_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SAVE_USER_GROUP
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SAVE_USER_GROUP_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string UserGroupNameFieldText
        {
            get
            {
                return Resource();
            }
        }
        public string LOGINID_NOT_EMPTY
        {
            get
            {
                return Resource();
            }
        }
        public string FullNameNotEmpty
        {
            get
            {
                return Resource();
            }
        }
        public string UserGroupNotEmpty
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_NOT_EMPTY
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_NOT_VALID
        {
            get
            {
                return Resource();
            }
        }
        public string PASSWORDS_DO_NOT_MATCH
        {
            get
            {
                return Resource();
            }
        }
        public string InvalidEmptyPassword
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_CREATE_USER_USERGROUP
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_CREATE_USER_USERGROUP_INFO_DETAIL
        {
            get
            {
                return Resource();
            }
        }
        public string SelectEnvironmentDisplayRolesText
        {
            get
            {
                return Resource();
            }
        }
        public string MembersTabHeaderText
        {
            get
            {
                return Resource();
            }
        }
        public string MembersText
        {
            get
            {
                return Resource();
            }
        }
        public string AddMembersSearchBoxText
        {
            get
            {
                return Resource();
            }
        }
        public string USER_GROUP_NAME_UNAVAILABLE
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Returned unformatted, unlike ABOUTWORKSTATIONMENU, which fills in ApplicationName
        /// itself.
        /// </summary>
        public string AboutWindowTitleFormat
        {
            get
            {
                return Resource();
            }
        }
        public string VersionFormat
        {
            get
            {
                return Resource();
            }
        }
        public string FrameworkBuildVersionFormat
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// NO_ACCESS_TEXT and NoAccessText are distinct keys, so each needs its own resource entry.
        /// </summary>
        public string NO_ACCESS_TEXT
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_GET_USER_INFO_MESSAGE
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_GET_PROJECTS_ROLES_MESSAGE
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_GET_USER_GROUP_INFO_MESSAGE
        {
            get
            {
                return Resource();
            }
        }
        public string SelectEnvironmentText
        {
            get
            {
                return Resource();
            }
        }
        /// <summary>
        /// Email texts resolve in the current DisplayLocale like every other property. Nothing here
        /// selects a different locale per call.
        /// </summary>
        public string EMAIL_NEW_USER_CREATED_SUBJECT
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_GREETING
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_INVITE
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_WEB_TEXT
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_MOBILE_TEXT
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_CREDENTIALS
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_PASSWORD
        {
            get
            {
                return Resource();
            }
        }
        public string EMAIL_USERNAME
        {
            get
            {
                return Resource();
            }
        }
        public string CANNOT_SEND_NEW_USER_EMAIL
        {
            get
            {
                return Resource();
            }
        }
        public string VIEW_IN_APP_DISCLAIMER
        {
            get
            {
                return Resource();
            }
        }
        public string SelectAnotherFileTooltip
        {
            get
            {
                return Resource();
            }
        }

        public string PreviewCertificateWindowTitle
        {
            get
            {
                return Resource();
            }
        }

        public string ServiceDownCertificateTooltip
        {
            get
            {
                return Resource();
            }
        }

        public string DownloadCertificateFailed
        {
            get
            {
                return Resource();
            }
        }


        public string RECOMMENDATION_LOAD_OBJECTS_FAILED
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// The single-object and MULTIOBJ variants are separate keys. This class does not choose
        /// between them based on a count.
        /// </summary>
        public string EMAIL_PUBLISHER_SUBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_PUBLISHER_SUBJECT_MULTIOBJ
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_RECEIVER_SUBJECT
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_RECEIVER_SUBJECT_MULTIOBJ
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_PUBLISHER_BODY
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_PUBLISHER_BODY_MULTIOBJ
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_RECEIVER_BODY
        {
            get
            {
                return Resource();
            }
        }

        public string EMAIL_RECEIVER_BODY_MULTIOBJ
        {
            get
            {
                return Resource();
            }
        }

        public string OBJECT_TYPE_REQUIRED
        {
            get
            {
                return Resource();
            }
        }

        public string OBJECT_ID_REQUIRED
        {
            get
            {
                return Resource();
            }
        }

        public string ViewRelatedContentMenu
        {
            get
            {
                return Resource();
            }
        }

        public string SaveAsLocalText
        {
            get
            {
                return Resource();
            }
        }

        public string InsertFromLocalText
        {
            get
            {
                return Resource();
            }
        }
        public string UserManagement_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string UserManagement_BODY
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_TITLE
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_DISCONNECTEDSELECTIONTITLE
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_NOENVIRONMENTSTITLE
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_BODY
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_DISCONNECTEDSELECTIONBODY
        {
            get
            {
                return Resource();
            }
        }
        public string Folder_NOENVIRONMENTSBODY
        {
            get
            {
                return Resource();
            }
        }
        public string InnerExceptionInfo
        {
            get
            {
                return Resource();
            }
        }
        public string CannotFindPA
        {
            get
            {
                return Resource();
            }
        }
        public string CannotFindPADetail
        {
            get
            {
                return Resource();
            }
        }
        public string UpdatePAConfigFailed
        {
            get
            {
                return Resource();
            }
        }
        public string OtherEnvironment
        {
            get
            {
                return Resource();
            }
        }
        public string LoadPlatformAnalyticsPageFailed
        {
            get
            {
                return Resource();
            }
        }
        public string SendDiagnosticsFailed
        {
            get
            {
                return Resource();
            }
        }
        public string GetDiagnosticsDataFailed
        {
            get
            {
                return Resource();
            }
        }

        //SaveToServer
        public string SaveToServerInfo
        {
            // The key is the property name, "SaveToServerInfo". The comment above it only restates
            // that name.
            get
            {
                return Resource();
            }
        }

        //DeveloperModeTitle
        public string DeveloperModeTitle
        {
            get
            {
                return Resource();
            }
        }

        public string RemoveShortcutFromLibraryFailed
        {
            get
            {
                return Resource();
            }
        }
        public string RemoveShortcutFromLibraryArgumentsMissing
        {
            get
            {
                return Resource();
            }
        }
        public string RemoveShortcutFromLibraryAdditionalMessage
        {
            get
            {
                return Resource();
            }
        }
        public string RemoveShortcutFromLibraryMessage
        {
            get
            {
                return Resource();
            }
        }
        public string SelectText
        {
            get
            {
                return Resource();
            }
        }

        //SelectDatasetForHyperCardText
        public string SelectDatasetForHyperCardText
        {
            get
            {
                return Resource();
            }
        }

        public string RemoveShortcutConfirmMessage
        {
            get
            {
                return Resource();
            }
        }


        /// <summary>
        /// Underscored, mixed-case names such as Add_Filter_Caption are used verbatim as keys.
        /// </summary>
        public string Add_Filter_Caption
        {
            get
            {
                return Resource();
            }
        }

        public string Edit_Filter_Caption
        {
            get
            {
                return Resource();
            }
        }
        public string Delete_Filter_Caption
        {
            get
            {
                return Resource();
            }
        }

        public string Fetch_Row_Filter_Failed
        {
            get
            {
                return Resource();
            }
        }

        public string Update_Row_Filter_Failed
        {
            get
            {
                return Resource();
            }
        }

        public string LoadRowLevelFilterPageFailed
        {
            get
            {
                return Resource();
            }
        }


        /// <summary>
        /// This property only reads its own key and does not call GetMessageBundle.
        /// </summary>
        public string LoadMessageBundleFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetTopologyMachinesFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetTopologyServicesFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetTopologyInfoFailed
        {
            get
            {
                return Resource();
            }
        }

        //PromptForConsulLogin
        public string PromptForConsulLogin
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStartConsulServiceTitle
        public string ConfirmStartConsulServiceTitle
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStartConsulServiceDetail
        public string ConfirmStartConsulServiceDetail
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStartButtonText
        public string ConfirmStartButtonText
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStopConsulServiceTitle
        public string ConfirmStopConsulServiceTitle
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStopConsulServiceDetail
        public string ConfirmStopConsulServiceDetail
        {
            get
            {
                return Resource();
            }
        }

        //ConfirmStopButtonText
        public string ConfirmStopButtonText
        {
            get
            {
                return Resource();
            }
        }

        //ConsulSSHLoginDialogTitle
        public string ConsulSSHLoginDialogTitle
        {
            get
            {
                return Resource();
            }
        }

        //ConsulSSHLoginDialogMessage
        public string ConsulSSHLoginDialogMessage
        {
            get
            {
                return Resource();
            }
        }

        //ConsulSSHLoginDialogDetailMessage
        public string ConsulSSHLoginDialogDetailMessage
        {
            get
            {
                return Resource();
            }
        }

        //ConsulSSHLoginOKButtonText
        public string ConsulSSHLoginOKButtonText
        {
            get
            {
                return Resource();
            }
        }

        //StartConsulServiceFailed
        public string StartConsulServiceFailed
        {
            get
            {
                return Resource();
            }
        }

        //StopConsulServiceFailed
        public string StopConsulServiceFailed
        {
            get
            {
                return Resource();
            }
        }

        //EnvironmentLoggedOutText
        public string EnvironmentLoggedOutText
        {
            get
            {
                return Resource();
            }
        }

        //SwitchToMaintenanceModePromptDetail
        public string SwitchToMaintenanceModePromptDetail
        {
            get
            {
                return Resource();
            }
        }

        //StopCommandInfoMessage
        public string StopCommandInfoMessage
        {
            get
            {
                return Resource();
            }
        }

        //StartCommandInfoMessage
        public string StartCommandInfoMessage
        {
            get
            {
                return Resource();
            }
        }


        //UnPublishFromUserConfirmationFormat
        public string UnPublishFromUserConfirmationFormat
        {
            get
            {
                return Resource();
            }
        }

        //ServiceCantBeControlledNoSSH
        public string ServiceCantBeControlledNoSSH
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// VLDBSettingText and VLDBText resolve different keys, even though one name contains the
        /// other.
        /// </summary>
        public string VLDBSettingText
        {
            get
            {
                return Resource();
            }
        }

        public string VLDBText
        {
            get
            {
                return Resource();
            }
        }

        //VLDBInitializeFailed
        public string VLDBInitializeFailed
        {
            get
            {
                return Resource();
            }
        }

        //VLDBExportFailed
        public string VLDBExportFailed
        {
            get
            {
                return Resource();
            }
        }

        //VLDBEditMode
        public string VLDBEditMode
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Reads LocaleName from the current set instead of a resource entry. It still follows
        /// locale reloads and ResetResources because it goes through LocalizedConstantResources.
        /// </summary>
        public string LocaleName
        {
            get
            {
                // If ResetResources pinned a set, this reports that set's locale name, which can
                // differ from the globalization service's DisplayLocale.
                return LocalizedConstantResources.LocaleName;
            }
        }

        public string DownloadCompletedFormat
        {
            get
            {
                return Resource();
            }
        }

        public string VIEW_IN_BROWSER_MENU
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// Digits and words in the Certificate property names are part of each key. This class does
        /// not pick among them from a time span.
        /// </summary>
        public string CertificateWillExpireInFewYears
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLessThan2Years
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLessThan1Year
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLessThan1Month
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLessThan2Days
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireIn24Hours
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLess60Minutes
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireInLess60Seconds
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateWillExpireToday
        {
            get
            {
                return Resource();
            }
        }

        public string CertificateExpired
        {
            get
            {
                return Resource();
            }
        }

        public string EmptyCertificateText
        {
            get
            {
                return Resource();
            }
        }

        public string GetCertificatesFailed
        {
            get
            {
                return Resource();
            }
        }

        public string GetPreviewCertificateFailed
        {
            get
            {
                return Resource();
            }
        }

        public string ConnectionAuthenticationModeNotSupported
        {
            get
            {
                return Resource();
            }
        }

        public string PLUGIN_COMMAND_EXECUTE_ERROR
        {
            get
            {
                return Resource();
            }
        }

        public string NoAccessText
        {
            get
            {
                return Resource();
            }
        }

        public string NotAvailableText
        {
            get
            {
                return Resource();
            }
        }


        /// <summary>
        /// SaveMenu, SaveAsMenu, SaveText and SaveAsLocalText each resolve their own key.
        /// </summary>
        public string SaveMenu
        {
            get
            {
                return Resource();
            }
        }

        public string SaveAsMenu
        {
            get
            {
                return Resource();
            }
        }

        public string DeveloperMenu
        {
            get
            {
                return Resource();
            }
        }

        public string AvailablePluginsMenu
        {
            get
            {
                return Resource();
            }
        }

        public string AvailableLanguagesMenu
        {
            get
            {
                return Resource();
            }
        }

        public string GeneratingTinyURL
        {
            get
            {
                return Resource();
            }
        }

        public string ErrorGeneratingTinyURL
        {
            get
            {
                return Resource();
            }
        }

        public string ErrorGeneratingManifestFile
        {
            get
            {
                return Resource();
            }
        }

        public string JsonParseError
        {
            get
            {
                return Resource();
            }
        }

        public string OfficeManifestExporterTitle
        {
            get
            {
                return Resource();
            }
        }

        public string EnvApplicationDocumentSelectionText
        {
            get
            {
                return Resource();
            }
        }

        public string DocumentNoPrivilegeText
        {
            get
            {
                return Resource();
            }
        }

        public string TopologyStopIServerPromptText
        {
            get
            {
                return Resource();
            }
        }

        /// <summary>
        /// The security-role strings follow the same scheme: each returns the stored text for its
        /// own property name.
        /// </summary>
        public string CreateNewSecurityRoleTitle
        {
            get
            {
                return Resource();
            }
        }

        public string OpenSecurityRoleEditorFailed
        {
            get
            {
                return Resource();
            }
        }

        public string UpdateSecurityRoleFailed
        {
            get
            {
                return Resource();
            }
        }

        public string CreateSecurityRoleFailed
        {
            get
            {
                return Resource();
            }
        }

        public string EmptySecurityRoleNameWarning
        {
            get
            {
                return Resource();
            }
        }

        public string DuplicateSecurityRoleNameWarning
        {
            get
            {
                return Resource();
            }
        }
        #region private helper
        /// <summary>
        /// The compiler fills propertyName at each call site with the calling member's name. Inside
        /// a property getter that is the property name, so MANAGE passes "MANAGE". Every call goes
        /// through LocalizedConstantResources and may therefore reload the set first.
        /// </summary>
        private String Resource([CallerMemberName]String propertyName = "")
        {
            return this.LocalizedConstantResources[propertyName];
        }

        /// <summary>
        /// Does the same lookup, then passes the text to String.Format with args. A bare Resource()
        /// or a lone name argument binds to the overload above. This one is chosen when args is
        /// named, as the properties here do, or when extra arguments follow the name. Example:
        /// "About {0}" with "Demo" gives "About Demo".
        /// </summary>
        private String Resource([CallerMemberName]String propertyName = "", params Object[] args)
        {
            return String.Format(this.LocalizedConstantResources[propertyName], args);
        }

        #endregion private helper

    }
}
