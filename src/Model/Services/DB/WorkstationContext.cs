using Common.Logging;
using System.Data.Entity;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Threading;
using System;
using Workstation.Model.DTO.DB;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Infrastructure;


namespace Workstation.Model.Services.DB
{
    /// <summary>
    /// Entity Framework context over the local store; the environment timestamps are only stamped
    /// when saving through the overrides below.
    /// </summary>
    public class WorkstationContext : DbContext
    {
        /// <summary>
        /// Static, so every new context replaces the logger held for all instances.
        /// </summary>
        static ILog _logger;
        public static double MinDatabaseVersion;
        public WorkstationContext(string connectionName = "name=WorkstationContext")
            : base(connectionName)
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }


        #region Properties

        #region DBProject Table

        public DbSet<DBProjectDTO> ProjectDTOs { get; set; }
        #endregion

        #region DBEnvironment Table

        public DbSet<DBEnvironmentDTO> EnvironmentDTOs { get; set; }

        #endregion

        #region EVRELORObject Table

        public DbSet<DBMSTRObjectDTO> ObjectDTOs { get; set; }

        #endregion

        #region DBBinaryInfo Table
        public DbSet<DBBinaryInfoDTO> BinaryInfoDTOs { get; set; }
        #endregion
        #endregion

        #region Methods

        #region Save Chnages and its derivatives
        /// <summary>
        /// Each save path stamps environment times before calling the base save, so no save route
        /// skips them.
        /// </summary>
        public override int SaveChanges()
        {
            AddTimestampsForEnvironment();
            return base.SaveChanges();

        }
        public async override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            AddTimestampsForEnvironment();
            return await base.SaveChangesAsync(cancellationToken);
        }
        public override async Task<int> SaveChangesAsync()
        {
            AddTimestampsForEnvironment();
            return await base.SaveChangesAsync();
        }
        #endregion

        private void AddTimestampsForEnvironment()
        {
            // Only added or modified environments are stamped; unchanged and deleted entries keep
            // their stored times.
            var changedEntities = ChangeTracker.Entries().Where(x => ((x.Entity is DBEnvironmentDTO) && (x.State == System.Data.Entity.EntityState.Added || x.State == System.Data.Entity.EntityState.Modified)));
            foreach (var entity in changedEntities)
            {
                var entityDTO = entity.Entity as DBEnvironmentDTO;
                if (entityDTO != null)
                {
                    // Creation time is set only when the row is first added; later edits keep it.
                    if (entity.State == System.Data.Entity.EntityState.Added)
                    {
                        entityDTO.EnvironmentDTO.DateCreated = DateTime.Now;
                    }
                    // Uses local time, not UTC, for both stamps, so one save can give created and
                    // modified slightly different values.
                    entityDTO.EnvironmentDTO.DateModified = DateTime.Now;
                }
            }
        }
        #endregion

    }
}
