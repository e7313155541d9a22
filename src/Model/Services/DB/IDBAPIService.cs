namespace Workstation.Model.Services.DB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Workstation.Model.DTO;
    using Workstation.Model.DTO.DB;

    public interface IDBAPIService
    {
        /// <summary>
        /// Gets the environments information from database.
        /// </summary>
        /// <returns>List of EnvironmentDTO</returns>
        Task<List<EnvironmentDTO>> GetEnvironments();

        /// <summary>
        /// Gets the environments information from database.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the environments will be performed.</param>
        /// <returns>List of EnvironmentDTO</returns>
        Task<List<EnvironmentDTO>> GetEnvironments(WorkstationContext context);

        /// <summary>
        /// Get the EVRELORObjectDTO specified by the object ID.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the object is located at.</param>
        /// <param name="projectDTO">The projectDTO that the object is located within.</param>
        /// <param name="objectId">The id of the EVRELORObjectDTO to get.</param>
        /// <returns>The EVRELORObjectDTO requested.  Null if no object return.</returns>
        Task<EVRELORObjectDTO> GetEVRELORObjectDTO(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId);

        /// <summary>
        /// Get the EVRELORObjectDTO specified by the object ID.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the workstation object will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the object is located at.</param>
        /// <param name="projectDTO">The projectDTO that the object is located within.</param>
        /// <param name="objectId">The id of the EVRELORObjectDTO to get.</param>
        /// <returns>The EVRELORObjectDTO requested.  Null if no object return.</returns>
        Task<EVRELORObjectDTO> GetEVRELORObjectDTO(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId);

        /// <summary>
        /// Gets all EVRELORObjectDTOs stored in a specific projectDTO.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDTO">The projectDTO that the objects are located within.</param>
        /// <returns>List of EVRELORObjectDTOs</returns>
        Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken);

        /// <summary>
        /// Gets all EVRELORObjectDTOs stored in a specific projectDTO.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the workstation objects will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDTO">The projectDTO that the objects are located within.</param>
        /// <returns>List of EVRELORObjectDTOs</returns>
        Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken);

        /// <summary>
        /// Gets all EVRELORObjectDTOs stored in a specific environment.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <returns>Dictionary of ProjectDTOs with the objects of the project stored in the corresponding value.</returns>
        Task<Dictionary<ProjectDTO, List< EVRELORObjectDTO >>> GetEVRELORObjectDTOs(EnvironmentDTO envDTO, CancellationToken cancelToken);

        /// <summary>
        /// Gets all EVRELORObjectDTOs stored in a specific environment.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the workstation objects will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <returns>Dictionary of ProjectDTOs with the objects of the project stored in the corresponding value.</returns>
        Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetEVRELORObjectDTOs(WorkstationContext context, EnvironmentDTO envDTO, CancellationToken cancelToken);

        /// <summary>
        /// Gets all EVRELORObjectDTOs assocaited with the specified array of object IDs.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <returns>A EVRELORObjectDTO list</returns>
        Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(EnvironmentDTO envDTO, ProjectDTO projectDTO, IEnumerable<string> dtoIDs, CancellationToken cancelToken);

        /// <summary>
        /// Gets all EVRELORObjectDTOs assocaited with the specified array of object IDs.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the workstation objects will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <returns>A EVRELORObjectDTO list</returns>
        Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, IEnumerable<string> dtoIDs, CancellationToken cancelToken);

        /// <summary>
        /// Gets a new instance of the WorkstationContext necessary to setup a database context.
        /// </summary>
        WorkstationContext GetNewContext();

        /// <summary>
        /// Gets the base 64 encoded binary of an EVRELORObjectDTO.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDTO">The projectDTO that the EVRELORObjectDTO is located within.</param>
        /// <param name="objectId">The id of the EVRELORObjectDTO to get.</param>
        /// <returns>A Base64 encoded string of the database workstation object.</returns>
        Task<string> GetObjectBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId);

        /// <summary>
        /// Deletes the EVRELORObjectDTO from local database.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to delete the workstation object.</param>
        /// <param name="envDto">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDto">The projectDTO that the EVRELORObjectDTO is located within.</param>
        /// <param name="id">The id of the EVRELORObjectDTO related to state to get.</param>
        void DeleteEVRELORObject(WorkstationContext context, EnvironmentDTO envDto, ProjectDTO projectDto, string id);

        /// <summary>
        /// Deletes the EVRELORObjectDTO from local database.
        /// </summary>
        /// <param name="envDto">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDto">The projectDTO that the EVRELORObjectDTO is located within.</param>
        /// <param name="id">The id of the EVRELORObjectDTO related to state to get.</param>
        Task DeleteEVRELORObject(EnvironmentDTO envDto, ProjectDTO projectDto, string id);

        /// <summary>
        /// Deletes the environment related to the specified environment.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to delete the environment.</param>
        /// <param name="envDto">The EnvironmentDTO to be deleted.</param>
        void DeleteEnvironment(WorkstationContext ctx, EnvironmentDTO envDto);

        /// <summary>
        /// Deletes the environment related to the specified environment.
        /// </summary>
        /// <param name="envDto">The EnvironmentDTO to be deleted.</param>
        Task DeleteEnvironment(EnvironmentDTO envDto);

        /// <summary>
        /// Deletes all projects within the specified EnvironmentDTO from local database.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to delete the projects.</param>
        /// <param name="envDto">The EnvironmentDTO related to projects to be deleted.</param>
        void DeleteProjects(WorkstationContext ctx, EnvironmentDTO envDto); 

        /// <summary>
        /// Deletes all projects within the specified EnvironmentDTO from local database.
        /// </summary>
        /// <param name="envDto">The EnvironmentDTO related to projects to be deleted.</param>
        Task DeleteProjects(EnvironmentDTO envDto);

        /// <summary>
        /// Gets the base 64 encoded binary of an EVRELORObjectDTO.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the workstation object will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTO is located within.</param>
        /// <param name="projectDTO">The projectDTO that the EVRELORObjectDTO is located within.</param>
        /// <param name="objectId">The id of the EVRELORObjectDTO to get.</param>
        /// <returns>A Base64 encoded string of the database workstation object.</returns>
        Task<string> GetObjectBinary(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId);

        /// <summary>
        /// Gets all projects stored in the specified environment.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTOs are located at.</param>
        /// <returns>List of ProjectDTOs contained in specified environment.</returns>
        Task<List<ProjectDTO>> GetProjects(EnvironmentDTO envDTO);

        /// <summary>
        /// Gets all projects stored in the specified environment.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to get the projects will be performed.</param>
        /// <param name="envDTO">The EnvironmentDTO that the projectDTOs are located at.</param>
        /// <returns>List of ProjectDTOs contained in specified environment.</returns>
        Task<List<ProjectDTO>> GetProjects(WorkstationContext context, EnvironmentDTO envDTO);

        /// <summary>
        /// Updates or creates the specified EnvironmentDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="envDTO">The EnvironmentDTO to update or create (Based on the ID of the object provided).</param>
        /// <returns>The reinserted EnvironmentDTO.</returns>
        Task<EnvironmentDTO> UpsertEnvironmentDTO(EnvironmentDTO envDTO);

        /// <summary>
        /// Updates or creates the specified EnvironmentDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to update or create the environment.</param>
        /// <param name="envDTO">The EnvironmentDTO to update or create (Based on the ID of the object provided).</param>
        /// <returns>The reinserted EnvironmentDTO.</returns>
        EnvironmentDTO UpsertEnvironmentDTO(WorkstationContext context, EnvironmentDTO envDTO);

        /// <summary>
        /// Updates or creates the specified EVRELORObjectDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="envDTO">The environment the objectDTO is located at.</param>
        /// <param name="projectDTO">The project the objectDTO is located at.</param>
        /// <param name="objectDTO">The EVRELORObjectDTO to update or create (Based on the ID of the object provided).</param>
        /// <returns>The reinserted workstation object.</returns>
        Task UpsertEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO objectDTO);

        /// <summary>
        /// Updates or creates the specified EVRELORObjectDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to update or create the EVRELORObjectDTO.</param>
        /// <param name="envDTO">The environment the objectDTO is located at.</param>
        /// <param name="projectDTO">The project the objectDTO is located at.</param>
        /// <param name="objectDTO">The EVRELORObjectDTO to update or create (Based on the ID of the object provided).</param>
        void UpsertEVRELORObject(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO objectDTO);

        /// <summary>
        /// Upserts the state binary of the specified EVRELORObjectDTO into the local database.
        /// </summary>
        /// <param name="envDTO">The environment the objectDTO is located at.</param>
        /// <param name="projectDTO">The project the objectDTO is located at.</param>
        /// <param name="objectId">The objectDTO ID to update/insert the state binary of.</param>
        /// <param name="binaryContent64">The base 64 encoded string of the EVRELORObjectDTO.</param>
        Task UpsertEVRELORObjectBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, string binaryContent64);

        /// <summary>
        /// Upserts the state binary of the specified EVRELORObjectDTO into the local database.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to Upserts the state binary of the specified EVRELORObjectDTO into the local database will be performed.</param>
        /// <param name="envDTO">The environment the objectDTO is located at.</param>
        /// <param name="projectDTO">The project the objectDTO is located at.</param>
        /// <param name="objectId">The objectDTO ID to update/insert the state binary of.</param>
        /// <param name="binaryContent64">The base 64 encoded string of the EVRELORObjectDTO.</param>
        void UpsertEVRELORObjectBinary(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, string binaryContent64);

        /// <summary>
        /// Updates or creates the specified ProjectDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="envDTO">The environment the projectDTO is located at.</param>
        /// <param name="projectDTO">The new ProjectDTO to update or create (Based on the ID of the object provided).</param>
        /// <returns>The reinserted ProjectDTO.</returns>
        Task<ProjectDTO> UpsertProjectDTO(EnvironmentDTO envDTO, ProjectDTO projectDTO);

        /// <summary>
        /// Updates or creates the specified ProjectDTO.  Use this method when wanting to clear existing states.
        /// </summary>
        /// <param name="context">The WorkstationContext within which to update or create the ProjectDTO will be performed.</param>
        /// <param name="envDTO">The environment the projectDTO is located at.</param>
        /// <param name="projectDTO">The new ProjectDTO to update or create (Based on the ID of the object provided).</param>
        /// <returns>The reinserted ProjectDTO.</returns>
        ProjectDTO UpsertProjectDTO(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO);

        /// <summary>
        /// Find the environment that matches the provided expression
        /// </summary>
        /// <param name="context">The WorkstationContext within which the find environment will be performed.</param>
        /// <param name="predicate">The criteria to match against</param>
        /// <returns>environment that match the provided expression</returns>
        Task<EnvironmentDTO> FindEnvironment(WorkstationContext ctx, Expression<Func<DBEnvironmentDTO, bool>> predicate);

        /// <summary>
        /// Find the environment that matches the provided expression
        /// </summary>
        /// <param name="predicate">The criteria to match against</param>
        /// <returns>environment that match the provided expression</returns>
        Task<EnvironmentDTO> FindEnvironment(Expression<Func<DBEnvironmentDTO, bool>> predicate);

        /// <summary>
        /// Check if an environment matching specified expression exists in database
        /// </summary>
        /// <param name="context">The WorkstationContext within which to check existence will be performed.</param>
        /// <param name="predicate">The criteria to match on the object</param>
        Task<Boolean> DoesEnvironmentExist(WorkstationContext ctx, Expression<Func<DBEnvironmentDTO, bool>> predicate);

        /// <summary>
        /// Check if an environment matching specified expression exists in database
        /// </summary>
        /// <param name="predicate">The criteria to match on the object</param>
        Task<Boolean> DoesEnvironmentExist(Expression<Func<DBEnvironmentDTO, bool>> predicate);
    }
}
