/*
 * Declares the asynchronous lookups made against one environment: projects, folder contents,
 * objects of each kind, server details, API status, the session user, certificates and feature
 * flags. Most object kinds come in up to three shapes. One returns a single page of one project as
 * a PaginationResult, chosen by offset and limit. One returns a whole project as a KeyValuePair of
 * a ProjectDTO and its list. One covers many projects at once as a Dictionary keyed by ProjectDTO
 * and takes a callback that accepts an AggregateException. Every member takes an EnvironmentDTO
 * first and a CancellationToken that defaults to an uncancelled token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Enums;

namespace Workstation.Model.Services
{
    public interface IAPIDataServiceLookups
    {
        /// <summary>
        /// The result pairs a ProjectDTO with its object list, which is the same shape as one entry
        /// in the dictionary returned by the multi-project overload.
        /// </summary>
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetFolderContents(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Selects the folder by its string id and returns a bare list, with no project pairing.
        /// </summary>
        Task<List<EVRELORObjectDTO>> GetFolderContents(EnvironmentDTO envDTO, ProjectDTO projectDTO, string folderId, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Takes no folder argument, only the environment and the project.
        /// </summary>
        Task<List<EVRELORObjectDTO>> GetMyPersonalObjectsFolderContents(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Gives the same kind of result as the id overload, but takes the current folder as a
        /// FolderDTO.
        /// </summary>
        Task<List<EVRELORObjectDTO>> GetFolderContents(EnvironmentDTO envDTO, ProjectDTO projectDTO, FolderDTO currentFolderDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// The list of projects goes in and a Dictionary keyed by ProjectDTO comes out, alongside
        /// the AggregateException callback.
        /// </summary>
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetFolderContents(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Offset and limit select one page, and the result is a PaginationResult rather than a
        /// plain list.
        /// </summary>
        Task<PaginationResult<EVRELORObjectDTO>> GetDossiers(EnvironmentDTO envDTO, ProjectDTO projectDTO, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetDossiers(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetDossiers(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// RSDs have a paged, a whole-project and a multi-project overload, like dossiers, but
        /// declared in a different order.
        /// </summary>
        Task<PaginationResult<EVRELORObjectDTO>> GetRSDs(EnvironmentDTO envDTO, ProjectDTO projectDTO, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetRSDs(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetRSDs(EnvironmentDTO envDTO, ProjectDTO projectsDTO, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Charts have no paged overload, only the whole-project and multi-project shapes.
        /// </summary>
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetCharts(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetCharts(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// These report overloads name their parameters env and project, but the shapes match the
        /// other kinds.
        /// </summary>
        Task<PaginationResult<EVRELORObjectDTO>> GetReports(EnvironmentDTO envDTO, ProjectDTO projectDTO, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetReports(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetReports(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Grids, like charts, have no paged overload.
        /// </summary>
        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetGrids(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetGrids(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetDatasets(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        Task<PaginationResult<EVRELORObjectDTO>> GetDatasets(EnvironmentDTO envDTO, ProjectDTO projectDTO, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetDatasets(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Hyper cards have only the paged shape.
        /// </summary>
        Task<PaginationResult<EVRELORObjectDTO>> GetHyperCards(EnvironmentDTO envDTO, ProjectDTO projectDTO, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Fetches one page of objects that may mix several ClientObjectType values, given as a
        /// list.
        /// </summary>
        Task<PaginationResult<EVRELORObjectDTO>> GetObjects(EnvironmentDTO envDTO, ProjectDTO projectDTO, List<ClientObjectType> clientTypes, int offset, int limit, CancellationToken cancelToken = default(CancellationToken));


        Task<List<ProjectDTO>> GetProjects(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Looks up a single project by its name string rather than by a ProjectDTO.
        /// </summary>
        Task<ProjectDTO> GetProject(EnvironmentDTO env, string projectName, CancellationToken cancelToken = default(CancellationToken));
        Task<ServerInfoDTO> GetIServerDetails(EnvironmentDTO env, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// includeInactive defaults to false and comes after the token, so a caller who wants true
        /// must also pass a token, either by position or by naming the argument.
        /// </summary>
        Task<Dictionary<ProjectDTO, List<LibraryShortcutDTO>>> GetPublishedLibraryContents(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, CancellationToken cancelToken = default(CancellationToken), bool includeInactive = false);

        Task<ApiStatusDTO> GetApiStatus(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
        Task<UserInfoDTO> GetSessionUser(EnvironmentDTO env, CancellationToken cancelToken = default(CancellationToken));

        Task<List<CertificateServiceDTO>> GetServiceCertificates(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Takes a Consul TopologyServiceDTO and a CertificateDTO rather than a bare id, and
        /// returns the certificate as a string.
        /// </summary>
        Task<string> GetCertificateBinaryOfServiceById(EnvironmentDTO envDTO, Model.DTO.Consul.TopologyServiceDTO serviceDTO, CertificateDTO certificateDTO, CancellationToken cancelToken = default(CancellationToken));

        Task<List<FeatureFlagDTO>> GetFeatureFlags(EnvironmentDTO envDTO, CancellationToken cancelToken = default(CancellationToken));
    }
}
