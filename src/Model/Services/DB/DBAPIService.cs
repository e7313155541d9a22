/*
 * Reads and writes environments, projects, object records and per-object binary data in a local
 * Entity Framework database, converting between plain DTOs and their database wrapper types.
 * Nearly every operation comes as a pair of overloads. The one that takes a WorkstationContext
 * only stages a query or change on that context. The one without a context opens a fresh one,
 * delegates to the staging overload, calls SaveChangesAsync when it writes, and disposes the
 * context. Callers that need several writes to land together can share one context from
 * GetNewContext and save once themselves.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Workstation.Model.DTO;
using Workstation.Model.DTO.DB;
using Workstation.ViewModel.Services;


namespace Workstation.Model.Services.DB
{
    public class DBAPIService : IDBAPIService
    {
        /// <summary>
        /// Only DBConnectionName is read from these settings, and it is read again on every
        /// GetNewContext call, so a changed connection name applies to the next context created.
        /// </summary>
        private ISettings _currentSettings;

        public DBAPIService(ISettings currentSettings)
        {
            _currentSettings = currentSettings;
    }

        /// <summary>
        /// Each call returns a new context that the caller owns and must dispose; the overloads
        /// without a context parameter wrap it in a using block for that reason.
        /// </summary>
        public WorkstationContext GetNewContext()
        {
            return new WorkstationContext(_currentSettings.DBConnectionName);
        }

        public async Task<List<EnvironmentDTO>> GetEnvironments()
        {
            using (var ctx = GetNewContext())
            {
                return await GetEnvironments(ctx);
            }
        }

        public async Task<List<EnvironmentDTO>> GetEnvironments(WorkstationContext context)
        {
            // Sorting happens in the database, newest DateModified first. The projection below
            // runs in memory after ToListAsync because its statement-bodied lambda cannot become
            // an expression tree.
            var dbEnvDtos = await context.EnvironmentDTOs.OrderByDescending(env => env.EnvironmentDTO.DateModified)
                .ToListAsync();
            return dbEnvDtos.Select(e => {
                // IsRememberMeChecked is not read from storage but derived here on each returned
                // DTO: an EncryptedPassword of null or "" gives false, and any other value gives
                // true.
                e.EnvironmentDTO.IsRememberMeChecked =
                    !string.IsNullOrEmpty(e.EnvironmentDTO.EncryptedPassword);
                    return e.EnvironmentDTO;
                    })
                    .ToList();
        }

        public async Task<EnvironmentDTO> UpsertEnvironmentDTO(EnvironmentDTO envDTO)
        {
            using (var ctx = GetNewContext())
            {
                // The staging overload only marks the row for add-or-update, and nothing reaches
                // the database until SaveChangesAsync completes. The same envDTO instance that
                // came in is returned.
                UpsertEnvironmentDTO(ctx, envDTO);
                await ctx.SaveChangesAsync();
                return envDTO;
            }
        }

        public EnvironmentDTO UpsertEnvironmentDTO(WorkstationContext context, EnvironmentDTO envDTO)
        {
            var dbEnvDto = new DBEnvironmentDTO(envDTO);
            // AddOrUpdate from the migrations namespace matches on the entity key. If a row with
            // that key already exists, its values are overwritten; otherwise a new row is
            // inserted.
            context.EnvironmentDTOs.AddOrUpdate(dbEnvDto);
            return envDTO;
        }

        public async Task<List<ProjectDTO>> GetProjects(EnvironmentDTO envDTO)
        {
            using (var ctx = GetNewContext())
            {
                return await GetProjects(ctx, envDTO);
            }
        }

        public async Task<List<ProjectDTO>> GetProjects(WorkstationContext context, EnvironmentDTO envDTO)
        {
            var projects = await context.ProjectDTOs.Where(proj => proj.EnvironmentId == envDTO.Id)
                .ToListAsync();
            // Only the embedded ProjectDTO of each row is handed back; the wrapper's EnvironmentId
            // is not carried over to the caller.
            return projects.Select(p => { return p.ProjectDTO; })
                .ToList();
        }

        public async Task<ProjectDTO> UpsertProjectDTO(EnvironmentDTO envDTO, ProjectDTO projectDTO)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                var project = UpsertProjectDTO(ctx, envDTO, projectDTO);
                await ctx.SaveChangesAsync();
                return project;
            }
        }

        public ProjectDTO UpsertProjectDTO(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO)
        {
            var dbProjDto = new DBProjectDTO(projectDTO);
            // The environment link comes from envDTO, not from projectDTO. This EnvironmentId is
            // the column GetProjects filters on, so a project saved under one environment is
            // returned only for that environment.
            dbProjDto.EnvironmentId = envDTO.Id;
            context.ProjectDTOs.AddOrUpdate(dbProjDto);
            return projectDTO;
        }

        public async Task<EVRELORObjectDTO> GetEVRELORObjectDTO(EnvironmentDTO envDTO, ProjectDTO projectDTO,
            string objectId)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await GetEVRELORObjectDTO(ctx, envDTO, projectDTO, objectId);
            }
        }

        public async Task<EVRELORObjectDTO> GetEVRELORObjectDTO(WorkstationContext context, EnvironmentDTO envDTO,
            ProjectDTO projectDTO, string objectId)
        {
            // Matches on all three ids. When no row matches, FirstOrDefaultAsync yields null, and
            // the null-conditional below returns null instead of throwing.
            var dbEVRELORObjDTO = await context.ObjectDTOs
                .Where(obj => obj.EnvironmentId == envDTO.Id && obj.ProjectId == projectDTO.Id
                    && obj.ObjectId == objectId)
                .FirstOrDefaultAsync();

            return dbEVRELORObjDTO?.EVRELORObjectDTO;
        }

        public async Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(EnvironmentDTO envDTO,
            ProjectDTO projectDTO, CancellationToken cancelToken)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await GetEVRELORObjectDTOs(ctx, envDTO, projectDTO, cancelToken);
            }
        }

        public async Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(WorkstationContext context,
            EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken)
        {
            var dbEVRELORObjDTOs = await context.ObjectDTOs
                .Where(obj => obj.EnvironmentId == envDTO.Id && obj.ProjectId == projectDTO.Id)
                .ToListAsync(cancelToken);

            return dbEVRELORObjDTOs.Select(m => { return m.EVRELORObjectDTO; })
               .ToList();
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetEVRELORObjectDTOs(
            EnvironmentDTO envDTO, CancellationToken cancelToken)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await GetEVRELORObjectDTOs(ctx, envDTO, cancelToken);
            }
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetEVRELORObjectDTOs(
            WorkstationContext context, EnvironmentDTO envDTO, CancellationToken cancelToken)
        {
            // Rows are grouped by the object's project navigation. Each group's key becomes that
            // project's DTO, and its members become the list of object DTOs. Projects in the
            // environment that have no objects form no group and are absent from the dictionary.
            // Because a Dictionary rejects duplicate keys, two groups whose ProjectDTO keys
            // compare equal would make the build throw.
            var projObjs = await context.ObjectDTOs
                .Where(obj => obj.EnvironmentId == envDTO.Id)
                .GroupBy(obj => obj.DBProjectDTO)
                .Select(g => g)
                .ToDictionaryAsync(key => key.Key.ProjectDTO, values =>
                {
                    return values.Select(v => { return v.EVRELORObjectDTO; }).ToList();
                }, cancelToken);
            return projObjs;
        }

        public async Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(EnvironmentDTO envDTO,
            ProjectDTO projectDTO, IEnumerable<string> dtoIDs, CancellationToken cancelToken)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await GetEVRELORObjectDTOs(ctx, envDTO, projectDTO, dtoIDs, cancelToken);
            }
        }

        public async Task<List<EVRELORObjectDTO>> GetEVRELORObjectDTOs(WorkstationContext context,
            EnvironmentDTO envDTO, ProjectDTO projectDTO, IEnumerable<string> dtoIDs, CancellationToken cancelToken)
        {
            // This overload checks its arguments up front, so a null raises ArgumentNullException
            // before any query is built.
            if (envDTO == null) { throw new System.ArgumentNullException(nameof(envDTO)); }
            if (projectDTO == null) { throw new System.ArgumentNullException(nameof(projectDTO)); }
            if (dtoIDs == null) { throw new System.ArgumentNullException(nameof(dtoIDs)); }

            // Entity Framework turns dtoIDs.Contains into an IN list over ObjectId. An empty
            // dtoIDs yields an empty result. Ids with no stored object are simply missing, so the
            // result can be shorter than dtoIDs.
            var dbEVRELORObjDTOs = await context.ObjectDTOs
                .Where(obj => obj.EnvironmentId == envDTO.Id && obj.ProjectId == projectDTO.Id
                    && dtoIDs.Contains(obj.ObjectId))
                .ToListAsync(cancelToken);

            return dbEVRELORObjDTOs.Select(p => { return p.EVRELORObjectDTO; })
               .ToList();
        }

        public async Task UpsertEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO objectDTO)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                UpsertEVRELORObject(ctx, envDTO, projectDTO, objectDTO);
                await ctx.SaveChangesAsync();
            }
        }

        public void UpsertEVRELORObject(WorkstationContext context, EnvironmentDTO envDTO, ProjectDTO projectDTO,
            EVRELORObjectDTO objectDTO)
        {
            // The environment and project ids are stamped onto the wrapper from the passed DTOs,
            // so the object is filed under exactly that pair whatever the wrapper's constructor
            // set.
            var dbEVRELORObjDTO = new DBMSTRObjectDTO(objectDTO);
            dbEVRELORObjDTO.EnvironmentId = envDTO.Id;
            dbEVRELORObjDTO.ProjectId = projectDTO.Id;
            context.ObjectDTOs.AddOrUpdate(dbEVRELORObjDTO);
        }

        public async Task UpsertEVRELORObjectBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, string binaryContent64)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                UpsertEVRELORObjectBinary(ctx, envDTO, projectDTO, objectId, binaryContent64);
                await ctx.SaveChangesAsync();
            }
        }

        public void UpsertEVRELORObjectBinary(WorkstationContext context, EnvironmentDTO envDTO, 
            ProjectDTO projectDTO, string objectId, string binaryContent64)
        {
            // The binary row is built from scratch and upserted. A later call for the same
            // environment, project and object id therefore replaces the previously stored content
            // string.
            DBBinaryInfoDTO dbBinaryDTO = new DBBinaryInfoDTO();
            dbBinaryDTO.EnvironmentId = envDTO.Id;
            dbBinaryDTO.ProjectId = projectDTO.Id;
            dbBinaryDTO.ObjectId = objectId;
            dbBinaryDTO.BinaryInfoDTO.BinaryData = binaryContent64;
            context.BinaryInfoDTOs.AddOrUpdate(dbBinaryDTO);
        }

        public async Task<string> GetObjectBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await GetObjectBinary(ctx, envDTO, projectDTO, objectId);
            }
        }

        public async Task<string> GetObjectBinary(WorkstationContext context, 
            EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId)
        {
            var binary = await context.BinaryInfoDTOs.Where(bin =>
                bin.EnvironmentId == envDTO.Id && bin.ProjectId == projectDTO.Id
                && bin.ObjectId == objectId)
                .FirstOrDefaultAsync();

            // Returns null when no row matches; otherwise it returns the string exactly as
            // UpsertEVRELORObjectBinary stored it.
            return binary?.BinaryInfoDTO.BinaryData;
        }

        public void DeleteEVRELORObject(WorkstationContext ctx, EnvironmentDTO envDto, ProjectDTO projectDto, string id)
        {
            // Deletion works on a stub rather than a loaded row. The stub carries the three ids
            // and an empty EVRELORObjectDTO; it is attached as unchanged and then marked deleted,
            // so SaveChangesAsync issues the delete without reading the row first. Attach must
            // precede Remove, since Entity Framework refuses to remove an entity the context does
            // not track.
            DBMSTRObjectDTO dbProject = new DBMSTRObjectDTO();
            dbProject.EnvironmentId = envDto.Id;
            dbProject.ProjectId = projectDto.Id;
            dbProject.ObjectId = id;
            dbProject.EVRELORObjectDTO = new EVRELORObjectDTO();
            ctx.ObjectDTOs.Attach(dbProject);
            ctx.ObjectDTOs.Remove(dbProject);
        }

        public async Task DeleteEVRELORObject(EnvironmentDTO envDto, ProjectDTO projectDto, string id)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                DeleteEVRELORObject(ctx, envDto, projectDto, id);
                await ctx.SaveChangesAsync();
            }
        }

        public void DeleteEnvironment(WorkstationContext ctx, EnvironmentDTO envDto)
        {
            if (envDto == null)
            {
                throw new System.ArgumentNullException("envDto", "Env to be deleted cannot be null");
            }

            // Uses the same stub-and-remove approach as object deletion, with the wrapper built
            // from the whole envDto. The context must not already track another instance with the
            // same key, or Attach fails.
            DBEnvironmentDTO dbProject = new DBEnvironmentDTO(envDto);
            ctx.EnvironmentDTOs.Attach(dbProject);
            ctx.EnvironmentDTOs.Remove(dbProject);
        }

        public async Task DeleteEnvironment(EnvironmentDTO envDto)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                DeleteEnvironment(ctx, envDto);
                await ctx.SaveChangesAsync();
            }
        }

        public void DeleteProjects(WorkstationContext ctx, EnvironmentDTO envDto)
        {
            if (envDto == null)
            {
                throw new System.ArgumentNullException("envDto", "Env for projects to be deleted cannot be null");
            }

            // The query is not run here. RemoveRange enumerates it, loading the environment's
            // projects into the context and marking each one deleted. The rows are removed only
            // when the context is saved.
            var projs = ctx.ProjectDTOs.Where(obj => obj.EnvironmentId == envDto.Id);
            ctx.ProjectDTOs.RemoveRange(projs);
        }
        public async Task DeleteProjects(EnvironmentDTO envDto)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                DeleteProjects(ctx, envDto);
                await ctx.SaveChangesAsync();
            }
        }

        public async Task<EnvironmentDTO> FindEnvironment(WorkstationContext ctx,
            System.Linq.Expressions.Expression<System.Func<DBEnvironmentDTO, bool>> predicate)
        {
            // Ordering by EnvironmentId makes the pick deterministic when the predicate matches
            // several rows: the lowest id wins. For example, if rows with ids 7 and 3 match, the
            // environment with id 3 is returned. If nothing matches, the result is null.
            var dbEnv = await ctx.EnvironmentDTOs.Where(predicate).OrderBy(o => o.EnvironmentId)
                .FirstOrDefaultAsync();
            return dbEnv?.EnvironmentDTO;
        }

        public async Task<EnvironmentDTO> FindEnvironment(
            System.Linq.Expressions.Expression<System.Func<DBEnvironmentDTO, bool>> predicate)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await FindEnvironment(ctx, predicate);
            }
        }

        public async Task<bool> DoesEnvironmentExist(WorkstationContext ctx,
            System.Linq.Expressions.Expression<System.Func<DBEnvironmentDTO, bool>> predicate)
        {
            // The predicate runs in the database as a count. Any count above zero, such as 1 or 5,
            // gives true, and 0 gives false.
            var exists = await ctx.EnvironmentDTOs.Where(predicate).CountAsync();
            return exists > 0;
        }

        public async Task<bool> DoesEnvironmentExist(
            System.Linq.Expressions.Expression<System.Func<DBEnvironmentDTO, bool>> predicate)
        {
            using (WorkstationContext ctx = GetNewContext())
            {
                return await DoesEnvironmentExist(ctx, predicate);
            }
        }
    }
}
