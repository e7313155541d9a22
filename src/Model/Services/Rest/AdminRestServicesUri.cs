/*
 * Holds the relative REST paths the client uses as static strings, grouped by resource: projects,
 * server settings, folders, scripts and dashboards, objects, library, datasets and cubes, users
 * and groups, security roles, dossier instances and exports, configuration, registrations,
 * certificates and property sets. Paths containing {0}, {1} and so on are composite format
 * templates for string.Format, and the others are used as written. Several operations share one
 * path string, so the string alone does not tell them apart.
 */
namespace Workstation.Model.Services.Rest
{
    public static class AdminRestServicesURI
    {
        /// <summary>
        /// ListProjects and CreateProject are the same string, as are the settings and quota
        /// get/set pairs below.
        /// </summary>
        public static readonly string ListProjects = "/api/projects";
        public static readonly string CreateProject = "/api/projects";
        /// <summary>
        /// Example: string.Format(GetProject, "P1") gives "/api/projects/P1".
        /// </summary>
        public static readonly string GetProject = "/api/projects/{0}";
        public static readonly string GetProjectReference = "/api/projects/{0}/settings";
        public static readonly string SetProjectReference = "/api/projects/{0}/settings";
        public static readonly string GetProjectQuota = "/api/projects/{0}/quotas";
        public static readonly string SetProjectQuota = "/api/projects/{0}/quotas";
        public static readonly string GetUsersQuota = "/api/projects/{0}/users/quotas";
        /// <summary>
        /// Project id first, user id second: string.Format(SetUserQuota, "P1", "U1") gives
        /// "/api/projects/P1/users/U1/quotas"; passing fewer arguments than placeholders makes
        /// string.Format throw a FormatException.
        /// </summary>
        public static readonly string SetUserQuota = "/api/projects/{0}/users/{1}/quotas";

        /// <summary>
        /// Settings read and write share one path.
        /// </summary>
        public static readonly string GetIServerSettings = "/api/iserver/settings";
        public static readonly string SetIServerSettings = "/api/iserver/settings";

        public static readonly string GetConnectedIServerInfo = "/api/iserver/default";

        public static readonly string GetPrivileges = "/api/iserver/privileges";
        /// <summary>
        /// The categories path extends the privileges path by one fixed segment.
        /// </summary>
        public static readonly string GetPrivilegeCategories = "/api/iserver/privileges/categories";

        /// <summary>
        /// Root folder listing and folder creation share the bare folders path; GetFolder adds the
        /// folder id as one segment.
        /// </summary>
        public static readonly string GetRootFolder = "/api/folders";
        public static readonly string CreateFolder = "/api/folders";
        public static readonly string GetFolder = "/api/folders/{0}";
        /// <summary>
        /// myPersonalObjects is a fixed segment, not a placeholder, so this path needs no
        /// formatting.
        /// </summary>
        public static readonly string GetMyPersonalObjectsFolderContents = "/api/folders/myPersonalObjects";

        /// <summary>
        /// Upload paths keep a trailing slash, while download templates put the id straight after
        /// it, as in "/api/scripts/S1".
        /// </summary>
        public static readonly string UploadScript = "/api/scripts/";
        public static readonly string DownloadScript = "/api/scripts/{0}";

        public static readonly string UploadDashboard = "/api/dashboards/";
        public static readonly string DownloadDashboard = "/api/dashboards/{0}";
        /// <summary>
        /// The json segment is fixed, so this path takes no argument.
        /// </summary>
        public static readonly string CreateDashboardBinary = "/api/dashboards/json";

        public static readonly string PluginVisList = "/api/config/pluginVisList";
        public static readonly string ColorPaletteList = "/api/palettes";

        /// <summary>
        /// The four desktop project paths take no arguments.
        /// </summary>
        public static readonly string GetOnetierAccessToken = "/api/desktops/project/accessToken";
        public static readonly string GetOnetierProjectInfo = "/api/desktops/project/projectInfo";
        public static readonly string GetSecurityFilter = "/api/desktops/project/securityFilter";
        public static readonly string GetDFCSchema = "/api/desktops/project/DFCSchema";

        public static readonly string ExecuteLiveDataset = "/api/dashboards/datasetExecution";

        public static readonly string CreateSession = "/api/auth/login";
        /// <summary>
        /// Unlike the other paths this one has no /api prefix and sits at the root.
        /// </summary>
        public static readonly string CloseSession = "/logout";

        public static readonly string GetSearchResults = "/api/searches/results";

        /// <summary>
        /// GetObject, UpdateObject, MoveObject and DeleteObject are the identical string
        /// "/api/objects/{0}".
        /// </summary>
        public static readonly string GetObject = "/api/objects/{0}";
        public static readonly string GetFolderObjectByType = "/api/objects/folders/{0}";
        public static readonly string UpdateObject = "/api/objects/{0}";
        public static readonly string CopyObject = "/api/objects/{0}/copy";
        public static readonly string MoveObject = "/api/objects/{0}";
        public static readonly string CertifyObject = "/api/objects/{0}/certify";
        public static readonly string DeleteObject = "/api/objects/{0}";
        public static readonly string GetRecommendationObjects = "/api/objects/{0}/recommendations";
        public static readonly string GetObjectVLDBPropertySets = "/api/objects/{0}/vldb/propertySets";
        /// <summary>
        /// Object id first, then the property set id.
        /// </summary>
        public static readonly string UpdateObjectVLDBPropertySets = "/api/objects/{0}/vldb/propertySets/{1}";
        public static readonly string DeleteObjectVLDBPropertySets = "/api/objects/{0}/vldb/propertySets";

        /// <summary>
        /// PublishObject takes no id; UnpublishObject and GetPublishInfo share the same
        /// one-argument template.
        /// </summary>
        public static readonly string PublishObject = "/api/library";
        public static readonly string UnpublishObject = "/api/library/{0}";
        /// <summary>
        /// Object id first, recipient second.
        /// </summary>
        public static readonly string UnpublishObjectFromRecipientLibraries = "/api/library/{0}/recipients/{1}";
        public static readonly string GetPublishInfo = "/api/library/{0}";

        public static readonly string GetLibrary = "/api/library/";
        /// <summary>
        /// This path uses a different root, dossierPersonalView, and ends in a slash.
        /// </summary>
        public static readonly string RemoveShortcutFromLibrary = "/api/dossierPersonalView/";

        public static readonly string GetDatasetDefinition = "/api/datasets/{0}";
        public static readonly string GetSecurityFilterView = "/api/datasets/{0}/securityFilterViews";

        /// <summary>
        /// Dataset id first, then the user value; the PerUser suffix makes this path differ from
        /// the securityFilterViews path above.
        /// </summary>
        public static readonly string UpdateSecurityFilterView = "/api/datasets/{0}/securityFilterViewsPerUser/{1}";

        public static readonly string PostCubeInstance = "/api/cubes/{0}/instances";
        /// <summary>
        /// Three arguments in path order: string.Format(GetAttributeElements, "C", "I", "A") gives
        /// "/api/cubes/C/instances/I/attributes/A/elements".
        /// </summary>
        public static readonly string GetAttributeElements = "/api/cubes/{0}/instances/{1}/attributes/{2}/elements";

        /// <summary>
        /// GetUsers and CreateUser share "/api/users/" with its trailing slash, while the per-user
        /// templates put the id right after that slash.
        /// </summary>
        public static readonly string GetUsers = "/api/users/";
        public static readonly string CreateUser = "/api/users/";
        public static readonly string UpdateUser = "/api/users/{0}";
        public static readonly string GetUser = "/api/users/{0}";
        public static readonly string GetUserSecurityRoles = "/api/users/{0}/securityRoles";
        public static readonly string GetUserMemberships = "/api/users/{0}/memberships";
        public static readonly string GetUserAddresses = "/api/users/{0}/addresses";
        public static readonly string GetUserPrivileges = "/api/users/{0}/privileges";
        public static readonly string CreateUserAddress = "/api/users/{0}/addresses";
        /// <summary>
        /// Address update and delete take the user id, then the address id.
        /// </summary>
        public static readonly string DeleteUserAddress = "/api/users/{0}/addresses/{1}";
        public static readonly string UpdateUserAddress = "/api/users/{0}/addresses/{1}";

        /// <summary>
        /// Both session paths take no id and use the /api/sessions root.
        /// </summary>
        public static readonly string UserPrivileges = "/api/sessions/privileges";
        public static string GetUserInfo = "/api/sessions/user";

        /// <summary>
        /// GetUserGroups has no trailing slash but CreateUserGroup does.
        /// </summary>
        public static readonly string GetUserGroups = "/api/usergroups";
        public static readonly string CreateUserGroup = "/api/usergroups/";
        public static readonly string UpdateUserGroup = "/api/usergroups/{0}";
        public static readonly string GetUserGroup = "/api/usergroups/{0}";
        public static readonly string GetUserGroupSecurityRoles = "/api/usergroups/{0}/securityRoles";
        public static readonly string GetUserGroupsTopLevel = "/api/usergroups/topLevel";
        public static readonly string GetUserGroupMembers = "/api/usergroups/{0}/members";
        public static readonly string GetUserGroupMemberships = "/api/usergroups/{0}/memberships";
        public static readonly string GetUserGroupPrivileges = "/api/usergroups/{0}/privileges";

        /// <summary>
        /// User id first, project id second; SetUserQuota above takes them in the reverse order
        /// under /api/projects.
        /// </summary>
        public static readonly string GetUserQuota = "/api/users/{0}/projects/{1}/quotas";

        public static readonly string GetAuthInfo = "/api/config/authModes";

        public static readonly string GetSecurityRoles = "/api/securityRoles";
        public static readonly string CreateSecurityRole = "/api/securityRoles";
        public static readonly string GetSecurityRole = "/api/securityRoles/{0}";
        public static readonly string DeleteSecurityRole = "/api/securityRoles/{0}";
        /// <summary>
        /// Role id first, project id second.
        /// </summary>
        public static readonly string GetSecurityRoleMembersByProject = "/api/securityRoles/{0}/projects/{1}/members";
        public static readonly string UpdateSecurityRole = "/api/securityRoles/{0}";

        public static readonly string SendEmail = "/api/emails";

        /// <summary>
        /// Instance operations are split between the /api/documents and /api/dossiers roots; where
        /// placeholders appear, {0} is the document or dossier id and {1} the instance id, and
        /// CreateLiveDossier takes none.
        /// </summary>
        public static readonly string ExecuteLiveDossier = "/api/documents/{0}/instances";
        public static readonly string CreateLiveDossier = "/api/dossiers/instances";
        public static readonly string DeleteDossierInstance = "/api/documents/{0}/instances/{1}";
        public static readonly string GetLiveDossierData = "/api/dossiers/{0}/instances/{1}";
        public static readonly string GetDossierHierarchy = "/api/dossiers/{0}/definition";
        /// <summary>
        /// Example: string.Format(GetDossierVisualizationData, "D", "I", "C", "V") gives
        /// "/api/dossiers/D/instances/I/chapters/C/visualizations/V".
        /// </summary>
        public static readonly string GetDossierVisualizationData = "/api/dossiers/{0}/instances/{1}/chapters/{2}/visualizations/{3}";
        /// <summary>
        /// Uses singular dossier and instance segments and five arguments in order: dossier,
        /// instance, page, a second instance, widget.
        /// </summary>
        public static readonly string GetIncrementalLiveDossierData = "/api/dossier/{0}/instance/{1}/page/{2}/instance/{3}/widget/{4}";
        public static readonly string SaveLiveDossier = "/api/documents/{0}/instances/{1}/save";
        public static readonly string SaveLiveDossierAs = "/api/documents/{0}/instances/{1}/saveAs";
        public static readonly string ApplyManipulation = "/api/documents/{0}/instances/{1}/manipulations";
        public static readonly string RefreshDossierInstance = "/api/documents/{0}/instances/{1}/refresh";
        public static readonly string ApplyPromptAnswer = "/api/documents/{0}/instances/{1}/promptsAnswers";
        public static readonly string BeginRePrompt = "/api/documents/{0}/instances/{1}/rePrompt";

        /// <summary>
        /// The document-level PDF export takes two arguments; the visualization-level PDF and CSV
        /// exports take three.
        /// </summary>
        public static readonly string ExportLivePDF = "/api/documents/{0}/instances/{1}/pdf";
        public static readonly string ExportSingleLiveVizToPDF = "/api/documents/{0}/instances/{1}/visualizations/{2}/pdf";
        public static readonly string ExportLiveCSV = "/api/documents/{0}/instances/{1}/visualizations/{2}/csv";

        public static readonly string CreateIdentityToken = "/api/auth/identityToken";
        public static readonly string GetApiStatus = "/api/status";

        /// <summary>
        /// These configuration paths take no arguments; repository read and update share one
        /// string.
        /// </summary>
        public static string GetRepositoryConfiguration = "/api/configurations/repository";
        public static string UpdateRepositoryConfiguration = "/api/configurations/repository";
        public static string GetFeatureFlags = "/api/configurations/featureFlags";

        public static readonly string GetAdminRegisteredNodes = "/api/admin/registrations/nodes";
        /// <summary>
        /// TestAdminConnection below is formatted from this template during static initialization,
        /// which runs field initializers in textual order; declaring it above this field would pass
        /// null to string.Format and throw.
        /// </summary>
        public static readonly string GetAdminRegisteredNode = "/api/admin/registrations/nodes/{0}";
        public static readonly string GetAdminRegisteredServices = "/api/admin/registrations/services";
        public static readonly string GetAdminRegisteredService = "/api/admin/registrations/services/{0}";
        public static readonly string GetAdminRegisteredServicesMetadata = "/api/admin/registrations/services/metadata";
        public static readonly string ControlAdminRegisteredService = "/api/admin/registrations/services/control";

        // A test to find whether the user has the admin connected
        public static readonly string TestAdminConnection = string.Format(GetAdminRegisteredNode, "ANotExistingRegisteredNodeWeDonotCareInWinWorkstation");

        /// <summary>
        /// The same registration paths as above without the admin segment.
        /// </summary>
        public static readonly string GetRegisteredNodes = "/api/registrations/nodes";
        public static readonly string GetRegisteredNode = "/api/registrations/nodes/{0}";
        public static readonly string GetRegisteredServices = "/api/registrations/services";
        public static readonly string GetRegisteredService = "/api/registrations/services/{0}";
        public static readonly string GetRegisteredServicesMetadata = "/api/registrations/services/metadata";
        public static readonly string ControlRegisteredService = "/api/registrations/services/control";

        public static string GetServiceCertificates = "/api/serviceCertificates";
        /// <summary>
        /// Service id first, certificate id second.
        /// </summary>
        public static string GetCertificateBinaryOfServiceById = "/api/serviceCertificates/{0}/certs/{1}/binary";

        /// <summary>
        /// Object id and type; GetPropertySetValues adds a property set id as {2}.
        /// </summary>
        public static string UpdatePropertySetValues = "/api/objects/{0}/type/{1}/propertySets";
        public static string GetPropertySetValues = "/api/objects/{0}/type/{1}/propertySets/{2}/properties";

        /// <summary>
        /// Takes the project id only.
        /// </summary>
        public static string GetProjectEngineSettings = "/api/projects/{0}/settings/engine";
    }
}
