/*
 * Provides the Entity Framework context for the local store, with sets for environments, projects,
 * objects and binary data. When the model is built, it registers each entity and complex-type
 * mapping. It also installs an initializer that creates the schema from embedded SQL scripts
 * instead of from the model. Each SaveChanges override stamps creation and modification times on
 * environment rows before handing off to the base save.
 */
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
using System.IO;
using Workstation.Model.Services.DB.Config;


namespace Workstation.Model.Services.DB
{
    public class WorkstationContext : DbContext
    {
        static ILog _logger;
        /// <summary>
        /// This value is passed to the initializer, which reruns the update and DDL scripts when
        /// the stored version differs (for example, a stored 1.0 against a required 1.1). It is
        /// read only while the model is built, which EF does once per context type, so later
        /// changes have no effect.
        /// </summary>
        public static double MinDatabaseVersion = 1.0;
        /// <summary>
        /// The default argument uses the connection string named WorkstationContext from the
        /// application config. Pass a different name= value or a full connection string to use
        /// another database.
        /// </summary>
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

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Complex-type configurations are added along with the entity configurations so that
            // the embedded DTOs map to their explicit column names.
            modelBuilder.Configurations.Add(new DBEnvironmentDTOEntityConfig());
            modelBuilder.Configurations.Add(new EnvironmentDTOEntityConfig());
            modelBuilder.Configurations.Add(new DBProjectDTOEntityConfig());
            modelBuilder.Configurations.Add(new ProjectDTOEntityConfig());
            modelBuilder.Configurations.Add(new DBMSTRObjectDTOEntityConfig());
            modelBuilder.Configurations.Add(new EVRELORObjectDTOEntityConfig());
            modelBuilder.Configurations.Add(new DBBinaryInfoDTOEntityConfig());
            modelBuilder.Configurations.Add(new BinaryInfoDTOEntityConfig());
            Database.SetInitializer(new WorkstationDBInitializer<WorkstationContext>(modelBuilder, ReadSql("WorkstationDDL.sql"), ReadSql("WorkstationUpdateSchema.sql"), MinDatabaseVersion));
        }

        /// <summary>
        /// The schema scripts are embedded beside this class (Model/Services/DB/*.sql).
        /// </summary>
        private static string ReadSql(string fileName)
        {
            // The resource name is the namespace plus the file name, for example
            // Workstation.Model.Services.DB.WorkstationDDL.sql. A missing resource makes
            // GetManifestResourceStream return null, and the StreamReader constructor then throws.
            using (var reader = new StreamReader(typeof(WorkstationContext).Assembly.GetManifestResourceStream(typeof(WorkstationContext).Namespace + "." + fileName)))
            {
                return reader.ReadToEnd();
            }
        }

        #region Save Chnages and its derivatives
        public override int SaveChanges()
        {
            // Timestamps are set before the base save so they are written in the same save.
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
            // Entries() runs change detection first, so edited environments show up as Modified.
            // Deleted and unchanged environments are left alone.
            var changedEntities = ChangeTracker.Entries().Where(x => ((x.Entity is DBEnvironmentDTO) && (x.State == System.Data.Entity.EntityState.Added || x.State == System.Data.Entity.EntityState.Modified)));
            foreach (var entity in changedEntities)
            {
                var entityDTO = entity.Entity as DBEnvironmentDTO;
                if (entityDTO != null)
                {
                    // Added rows get both dates. Modified rows get only DateModified, which keeps
                    // the creation time set on insert.
                    if (entity.State == System.Data.Entity.EntityState.Added)
                    {
                        // EnvironmentDTO must be non-null here, or this line throws. DateTime.Now
                        // is read separately for each date, so on insert the two local-time values
                        // can differ slightly.
                        entityDTO.EnvironmentDTO.DateCreated = DateTime.Now;
                    }
                    entityDTO.EnvironmentDTO.DateModified = DateTime.Now;
                }
            }
        }
        #endregion

    }
}
