  /*
   * Supplies fixed desktop settings to the view-model layer through five classes, each
   * implementing one interface from Workstation.ViewModel.Interfaces. They cover the main view's
   * start state, the arrange-by and sort-by choices for each smart folder, link templates for help
   * and community pages, and the smart folder lists for the browse panel and three dialogs. Apart
   * from Title, which reads the injected application data, every value is set when the instance is
   * built or returned as a literal, so no member depends on another being called first.
   * Collections are created once per instance and handed out by reference, so a consumer that
   * edits one changes it for every other reader of that instance. Several values must agree across
   * classes, such as the Dossiers defaults in the status, arrange-by and sort-by data.
   */
  using System;
  using System.Collections.Generic;

  using System.Windows;
  using Common.Logging;

  namespace Workstation.Desktop.ViewModel.ConstantData
  {
      /// <summary>
      /// Start state of the main view: every member except Title returns a constant, and Title
      /// follows the injected application data.
      /// </summary>
      public class DesktopDefaultMainViewModelStatusData : Workstation.ViewModel.Interfaces.IDefaultMainViewModelStatusData
      {
          /// <summary>
          /// Used only by Title, which reads it on every access instead of copying Name at
          /// construction, so a later change to Name on that object shows up in Title.
          /// </summary>
          private Workstation.ViewModel.Interfaces.IApplicationData _applicationData;
          /// <summary>
          /// The argument is stored without a null check, so a null value surfaces only when Title
          /// is read.
          /// </summary>
          public DesktopDefaultMainViewModelStatusData(Workstation.ViewModel.Interfaces.IApplicationData applicationData)
          {
              _applicationData = applicationData;
          }
          /// <summary>
          /// Matches the Dossiers entry (ByEnvironment) in DesktopArrangeByData's default table, so
          /// the start view and that folder's own default agree; changing one alone makes them
          /// differ.
          /// </summary>
          public Workstation.ViewModel.Enums.ArrangeBy ArrangeBy { get => Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment; }
          /// <summary>
          /// Dossiers is also one of the DefaultBrowseObjects items in DesktopSmartFolderData.
          /// </summary>
          public Workstation.ViewModel.Enums.SmartFolder BrowseObjectKey { get => Workstation.ViewModel.Enums.SmartFolder.Dossiers; }
          /// <summary>
          /// Together with SortBy below, this equals the Dossiers entry in DesktopSortByData,
          /// SortByOrder(ByDateModified, false): the same sort key and the same false flag.
          /// </summary>
          public bool IsAscending { get => false; }
          /// <summary>
          /// Always null: the start state names no parent container.
          /// </summary>
          public Workstation.Model.Domain.IWorkstationContainer ParentBrowsingNode { get => null; }
          public Workstation.ViewModel.Enums.SortBy SortBy { get => Workstation.ViewModel.Enums.SortBy.ByDateModified; }
          public Workstation.ViewModel.Enums.ViewStyle ViewStyle { get => Workstation.ViewModel.Enums.ViewStyle.AsIcons; }
          public string Title { get => _applicationData.Name; }
          /// <summary>
          /// Each read builds a new lambda, but the lambda captures nothing, so every copy gives
          /// the same answer for the same element.
          /// </summary>
          public Predicate<Workstation.Model.Domain.IWorkstationObject> CanBeDisplayedPredicate
          {
              get
              {
                  return (element) =>
                  {
                      // Containers are accepted before the type switch, so they pass whatever
                      // their WorkstationObjectType is.
                      if (element is Workstation.Model.Domain.IWorkstationContainer)
                      {
                          return true;
                      }

                      // Seven object types are accepted. For example, an element of type Cube
                      // returns true here, while any type not listed falls through to false.
                      switch (element.WorkstationObjectType)
                      {
                          case Workstation.Model.Enums.ClientObjectType.Chart:
                          case Workstation.Model.Enums.ClientObjectType.Dossier:
                          case Workstation.Model.Enums.ClientObjectType.Dataset:
                          case Workstation.Model.Enums.ClientObjectType.Grid:
                          case Workstation.Model.Enums.ClientObjectType.LocalFile:
                          case Workstation.Model.Enums.ClientObjectType.LibraryShortcut:
                          case Workstation.Model.Enums.ClientObjectType.Cube:
                              return true;
                      }

                      return false;
                  };
              }
          }
      }
  }
  namespace Workstation.Desktop.ViewModel.ConstantData
  {
      /// <summary>
      /// Arrange-by options for each kind of folder, plus a default arrange value and an enabled
      /// flag for each smart folder. Each instance gets its own copies, built by the field
      /// initializers.
      /// </summary>
      public class DesktopArrangeByData : Workstation.ViewModel.Interfaces.IArrangeByData
      {
          /// <summary>
          /// General list: unlike the folder-mode list it offers ByOwner but not ByKind, and it
          /// does not end with Reserved and None.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _defaultArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment,
              Workstation.ViewModel.Enums.ArrangeBy.ByProject,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateModified,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateCreated,
              Workstation.ViewModel.Enums.ArrangeBy.ByOwner
          };

          /// <summary>
          /// Folder mode is the only list besides the applications list that offers ByKind. It ends
          /// with Reserved then None, the same tail as the applications, local files and My Library
          /// lists.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _folderModeArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment,
              Workstation.ViewModel.Enums.ArrangeBy.ByProject,
              Workstation.ViewModel.Enums.ArrangeBy.ByKind,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateModified,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateCreated,
              Workstation.ViewModel.Enums.ArrangeBy.Reserved,
              Workstation.ViewModel.Enums.ArrangeBy.None
          };

          /// <summary>
          /// Its only option is None, the same value _defaultArrangeByValueDictionary gives
          /// Environments, whose entry in _isEnabledDictionary is false.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _environmentsArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.None
          };

          /// <summary>
          /// The folder-mode list without ByProject and with ByOwner added before the Reserved and
          /// None tail.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _applicationsArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment,
              Workstation.ViewModel.Enums.ArrangeBy.ByKind,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateModified,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateCreated,
              Workstation.ViewModel.Enums.ArrangeBy.ByOwner,
              Workstation.ViewModel.Enums.ArrangeBy.Reserved,
              Workstation.ViewModel.Enums.ArrangeBy.None
          };

          /// <summary>
          /// Only date-based choices plus the common tail; no grouping by environment, project or
          /// owner is offered.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _localFilesArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.ByDateModified,
              Workstation.ViewModel.Enums.ArrangeBy.ByDateCreated,
              Workstation.ViewModel.Enums.ArrangeBy.Reserved,
              Workstation.ViewModel.Enums.ArrangeBy.None
          };

          /// <summary>
          /// Offers grouping by environment and by owner only, followed by the common tail.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _myLibraryArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment,
              Workstation.ViewModel.Enums.ArrangeBy.ByOwner,
              Workstation.ViewModel.Enums.ArrangeBy.Reserved,
              Workstation.ViewModel.Enums.ArrangeBy.None
          };

          /// <summary>
          /// Holds the single NotApplicable value, matching the NotApplicable default that
          /// GettingStarted and PluginContent get in _defaultArrangeByValueDictionary.
          /// </summary>
          private List<Workstation.ViewModel.Enums.ArrangeBy> _notApplicableArrangeByList = new List<Workstation.ViewModel.Enums.ArrangeBy>()
          {
              Workstation.ViewModel.Enums.ArrangeBy.NotApplicable
          };

          /// <summary>
          /// Nine keys. Folders not listed, such as Applications or Folder, have no entry, so the
          /// indexer throws KeyNotFoundException for them while TryGetValue returns false.
          /// </summary>
          private Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Enums.ArrangeBy> _defaultArrangeByValueDictionary = new Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Enums.ArrangeBy>()
          {
              { Workstation.ViewModel.Enums.SmartFolder.Environments, Workstation.ViewModel.Enums.ArrangeBy.None },
              { Workstation.ViewModel.Enums.SmartFolder.Dossiers, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.Documents, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.Reports, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.Datasets, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.Reserved, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.MyLibrary, Workstation.ViewModel.Enums.ArrangeBy.ByEnvironment },
              { Workstation.ViewModel.Enums.SmartFolder.GettingStarted, Workstation.ViewModel.Enums.ArrangeBy.NotApplicable },
              { Workstation.ViewModel.Enums.SmartFolder.PluginContent, Workstation.ViewModel.Enums.ArrangeBy.NotApplicable }
          };

          /// <summary>
          /// Lists only disabled folders, each set to false: Environments, GettingStarted and
          /// PluginContent. No key holds true, so for every other folder a lookup with the indexer
          /// throws instead of returning a value.
          /// </summary>
          private Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool> _isEnabledDictionary = new Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool>()
          {
              {Workstation.ViewModel.Enums.SmartFolder.Environments, false },
              { Workstation.ViewModel.Enums.SmartFolder.GettingStarted, false },
              { Workstation.ViewModel.Enums.SmartFolder.PluginContent, false }
          };

          /// <summary>
          /// Each property returns its field itself, not a copy, so an Add or Remove by a caller
          /// changes the list for all readers of this instance.
          /// </summary>
          public List<Workstation.ViewModel.Enums.ArrangeBy> DefaultArrangeByList => _defaultArrangeByList;
          public List<Workstation.ViewModel.Enums.ArrangeBy> FolderModeArrangeByList => _folderModeArrangeByList;
          public List<Workstation.ViewModel.Enums.ArrangeBy> EnvironmentsArrangeByList => _environmentsArrangeByList;
          public List<Workstation.ViewModel.Enums.ArrangeBy> ApplicationsArrangeByList => _applicationsArrangeByList;
          public List<Workstation.ViewModel.Enums.ArrangeBy> LocalFilesArrangeByList => _localFilesArrangeByList;
          public List<Workstation.ViewModel.Enums.ArrangeBy> MyLibraryArrangeByList => _myLibraryArrangeByList;
          public Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Enums.ArrangeBy> DefaultArrangeByValueDictionary => _defaultArrangeByValueDictionary;
          public Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool> IsEnabledDictionary => _isEnabledDictionary;
          public List<Workstation.ViewModel.Enums.ArrangeBy> NotApplicableArrangeByList => _notApplicableArrangeByList;
      }
  }
  namespace Workstation.Desktop.ViewModel.ConstantData
  {
      /// <summary>
      /// Sort-by options for each kind of folder, a default sort for each smart folder, and the
      /// folders where sorting is disabled.
      /// </summary>
      public class DesktopSortByData : Workstation.ViewModel.Interfaces.ISortByData
      {
          /// <summary>
          /// Each of the five option lists here starts with ByName and ends with Reserved then
          /// None; this one also offers Certified and ByOwner.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _defaultSortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.ByName,
              Workstation.ViewModel.Enums.SortBy.Certified,
              Workstation.ViewModel.Enums.SortBy.ByOwner,
              Workstation.ViewModel.Enums.SortBy.ByDateModified,
              Workstation.ViewModel.Enums.SortBy.ByDateCreated,
              Workstation.ViewModel.Enums.SortBy.Reserved,
              Workstation.ViewModel.Enums.SortBy.None
          };

          /// <summary>
          /// Only name and connection status apply. Environments stays enabled for sorting because
          /// this class's _isEnabledDictionary, unlike the arrange-by one, has no Environments
          /// entry.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _environmentSortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.ByName,
              Workstation.ViewModel.Enums.SortBy.ByConnectionStatus,
              Workstation.ViewModel.Enums.SortBy.Reserved,
              Workstation.ViewModel.Enums.SortBy.None
          };

          /// <summary>
          /// Adds ByKind and ByServer, which no other list in this class offers.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _applicationSortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.ByName,
              Workstation.ViewModel.Enums.SortBy.Certified,
              Workstation.ViewModel.Enums.SortBy.ByKind,
              Workstation.ViewModel.Enums.SortBy.ByServer,
              Workstation.ViewModel.Enums.SortBy.Reserved,
              Workstation.ViewModel.Enums.SortBy.None
          };

          /// <summary>
          /// The only list with ByDateShared and ByDateLastOpened.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _myLibrarySortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.ByName,
              Workstation.ViewModel.Enums.SortBy.Certified,
              Workstation.ViewModel.Enums.SortBy.ByDateShared,
              Workstation.ViewModel.Enums.SortBy.ByDateModified,
              Workstation.ViewModel.Enums.SortBy.ByDateLastOpened,
              Workstation.ViewModel.Enums.SortBy.Reserved,
              Workstation.ViewModel.Enums.SortBy.None
          };

          /// <summary>
          /// The default list without Certified and ByOwner.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _localFilesSortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.ByName,
              Workstation.ViewModel.Enums.SortBy.ByDateModified,
              Workstation.ViewModel.Enums.SortBy.ByDateCreated,
              Workstation.ViewModel.Enums.SortBy.Reserved,
              Workstation.ViewModel.Enums.SortBy.None
          };

          /// <summary>
          /// Twelve keys. Dossiers is the only folder sorted by ByDateModified. Every other
          /// sortable folder defaults to SortByOrder(ByName, true), and UserManagement,
          /// GettingStarted and PluginContent get NotApplicable with false. A separate SortByOrder
          /// is built for each key, so no two entries share an instance.
          /// </summary>
          private Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Classes.SortByOrder> _defaultSortByValueDictionary = new Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Classes.SortByOrder>()
          {
              { Workstation.ViewModel.Enums.SmartFolder.Applications, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Dossiers, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByDateModified, false)},
              { Workstation.ViewModel.Enums.SmartFolder.Reports, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Documents, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Datasets, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Folder, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Environments, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.Reserved, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true)},
              { Workstation.ViewModel.Enums.SmartFolder.MyLibrary,new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.ByName, true) },
              { Workstation.ViewModel.Enums.SmartFolder.UserManagement, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.NotApplicable, false)},
              { Workstation.ViewModel.Enums.SmartFolder.GettingStarted, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.NotApplicable, false) },
              { Workstation.ViewModel.Enums.SmartFolder.PluginContent, new Workstation.ViewModel.Classes.SortByOrder(Workstation.ViewModel.Enums.SortBy.NotApplicable, false) }
          };

          /// <summary>
          /// Only GettingStarted and PluginContent are marked false; any other folder has no key,
          /// so a lookup with the indexer throws for it.
          /// </summary>
          private Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool> _isEnabledDictionary = new Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool>()
          {
              { Workstation.ViewModel.Enums.SmartFolder.GettingStarted, false },
              { Workstation.ViewModel.Enums.SmartFolder.PluginContent, false }
          };

          /// <summary>
          /// Holds the single NotApplicable value, matching the NotApplicable defaults in
          /// _defaultSortByValueDictionary.
          /// </summary>
          private List<Workstation.ViewModel.Enums.SortBy> _notApplicableSortByList = new List<Workstation.ViewModel.Enums.SortBy>()
          {
              Workstation.ViewModel.Enums.SortBy.NotApplicable
          };

          public List<Workstation.ViewModel.Enums.SortBy> NotApplicableSortByList => _notApplicableSortByList;

          /// <summary>
          /// Like the fields above, these properties return the stored lists by reference, so
          /// caller edits persist for this instance.
          /// </summary>
          public List<Workstation.ViewModel.Enums.SortBy> DefaultSortByList => _defaultSortByList;
          public List<Workstation.ViewModel.Enums.SortBy> EnvironmentSortByList => _environmentSortByList;
          public List<Workstation.ViewModel.Enums.SortBy> ApplicationSortByList => _applicationSortByList;
          public List<Workstation.ViewModel.Enums.SortBy> MyLibrarySortByList => _myLibrarySortByList;
          /// <summary>
          /// Unlike the other lists, this one is built anew and empty on every read, so anything
          /// added to the returned list is lost.
          /// </summary>
          public List<Workstation.ViewModel.Enums.SortBy> CertificatesSortByList => new List<Workstation.ViewModel.Enums.SortBy> { };
          public List<Workstation.ViewModel.Enums.SortBy> LocalFilesSortByList => _localFilesSortByList;
          public Dictionary<Workstation.ViewModel.Enums.SmartFolder, Workstation.ViewModel.Classes.SortByOrder> DefaultSortByValueDictionary => _defaultSortByValueDictionary;
          public Dictionary<Workstation.ViewModel.Enums.SmartFolder, bool> IsEnabledDictionary => _isEnabledDictionary;

      }
  }
  namespace Workstation.Desktop.ViewModel.ConstantData
  {
      /// <summary>
      /// Link templates for help, community and policy pages. Several contain composite-format
      /// placeholders that the caller fills with string.Format.
      /// </summary>
      public class DesktopExternalUrlData : Workstation.ViewModel.Interfaces.IExternalUrlData
      {
          /// <summary>
          /// Two placeholders: {0} in the language query value and {1} in the version value. A
          /// string.Format call with only one argument throws FormatException.
          /// </summary>
          public string GettingStartedUrl => "https://community.vendor.example/s/learning-center?language={0}&version={1}";

          /// <summary>
          /// Takes the same two arguments, in the same order, as GettingStartedUrl.
          /// </summary>
          public string CommunityUrl => "https://community.vendor.example/s/discussions?language={0}&version={1}";

          /// <summary>
          /// {0} sits in the language folder segment, and the value ends with a slash, which the
          /// derived properties below rely on when they append.
          /// </summary>
          public string HelpBaseUrl => "https://www.vendor.example/producthelp/2020/Desktop/WebHelp/Lang_{0}/";

          /// <summary>
          /// HelpBaseUrl is passed as a format argument, and argument text is not parsed again, so
          /// its {0} survives: a base ending in Lang_{0}/ yields Lang_{0}/index.htm, still waiting
          /// for the language.
          /// </summary>
          public string HelpUrl => string.Format("{0}index.htm", HelpBaseUrl);

          /// <summary>
          /// Built the same way, ending in Content/ with {0} still open for the language.
          /// </summary>
          public string HelpBaseTopic => string.Format("{0}Content/", HelpBaseUrl);

          /// <summary>
          /// Contains no placeholders, so no formatting is needed.
          /// </summary>
          public string PrivacyPolicyUrl => "https://www.vendor.example/us/legal-folder/privacy-policy";

          /// <summary>
          /// Built from HelpBaseUrl like HelpUrl, so the language still has to be filled in.
          /// </summary>
          public string DossierHelpUrl => string.Format("{0}Content/Intro_to_Dossiers.htm", HelpBaseUrl);
          public string DownloadRUrl => "https://www.vendor.example/r";
          public string ObjectUsageDetailsUrl { get => "https://demo.vendor.example/Library/app/PROJECT_ID/DOSSIER_ID/PAGE_KEY"; }
          public string SendDiagnosticsLearnMoreUrl { get => ""; }
      }
  }
  namespace Workstation.Desktop.ViewModel.ConstantData
  {
      /// <summary>
      /// The smart folders shown in the browse panel and in three dialogs, each paired with a group
      /// heading constant.
      /// </summary>
      public class DesktopSmartFolderData : Workstation.ViewModel.Interfaces.ISmartFolderData
      {
          /// <summary>
          /// Six items in this order: MyLibrary, Applications, Dossiers, Environments,
          /// GettingStarted, Community. Items that share a GroupName sit next to each other: two
          /// under DOCUMENTS and two under RESOURCES.
          /// </summary>
          private List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> _defaultBrowseObjects = new List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>>()
          {
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  // GroupName comes from a shared constant in Workstation.Utils.Constants, so
                  // every item that names the same constant carries the same group text.
                  GroupName = Workstation.Utils.Constants.MY_LIBRARY,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.MyLibrary
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Applications
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Dossiers
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.MANAGE,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Environments
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.RESOURCES,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.GettingStarted
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.RESOURCES,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Community
              },
          };

          /// <summary>
          /// Four folders, all under DOCUMENTS; Dossiers appears here but in neither of the two
          /// dataset dialogs.
          /// </summary>
          private List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> _insertObjectDialogObjects = new List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>>()
          {
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Applications
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Dossiers
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Reports
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Datasets
              }
          };

          /// <summary>
          /// The insert-object set without Dossiers, keeping the same order.
          /// </summary>
          private List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> _insertDatasetDialogObjects = new List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>>()
          {
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Applications
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Reports
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Datasets
              }
          };

          /// <summary>
          /// Only Applications and Datasets, a subset of _insertDatasetDialogObjects, so each
          /// dialog list is contained in the one before it.
          /// </summary>
          private List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> _selectDatasetDialogObjects = new List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>>()
          {
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Applications
              },
              new Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>()
              {
                  GroupName = Workstation.Utils.Constants.DOCUMENTS,
                  DataItem = Workstation.ViewModel.Enums.SmartFolder.Datasets
              }
          };

          /// <summary>
          /// Empty, so a reader that iterates it gets no separators.
          /// </summary>
          private List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> _defaultBrowseSeparators = new List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>>()
          {
          };

          /// <summary>
          /// Returned by reference. The items are WidgetCollectionDataItem objects created once per
          /// instance, so a change to an item shows up for every reader.
          /// </summary>
          public List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> DefaultBrowseObjects => _defaultBrowseObjects;
          public List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> InsertObjectDialogObjects => _insertObjectDialogObjects;
          public List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> InsertDatasetDialogObjects => _insertDatasetDialogObjects;
          public List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> SelectDatasetDialogObjects => _selectDatasetDialogObjects;
          public List<Workstation.ViewModel.Classes.WidgetCollectionDataItem<Workstation.ViewModel.Enums.SmartFolder>> DefaultBrowseSeparators => _defaultBrowseSeparators;
      }
  }
