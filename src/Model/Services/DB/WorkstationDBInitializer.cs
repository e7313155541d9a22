using System.Data.Entity;
using System.Linq;
using System;

namespace Workstation.Model.Services.DB
{
    /// <summary>
    /// The database file comes into being on first open; this makes sure the schema info table
    /// exists and matches the required version, rerunning the schema scripts otherwise.
    /// </summary>
    public class WorkstationDBInitializer<TContext> : CreateDatabaseIfNotExists<TContext> 
        where TContext : DbContext
    {
        protected DbModelBuilder _modelBuilder;
        protected string _databaseDDL;
        protected string _databaseUpdateSchema;
        protected double _minDatabaseVersion;
        public double DbVersion { get; private set; }
        public WorkstationDBInitializer(
            DbModelBuilder modelBuilder, 
            string databaseDDL, 
            string databaseUpdateSchema, 
            double minDatabaseVersion)
        {
            if (modelBuilder == null)
            {
                throw new ArgumentNullException("modelBuilder");
            }
            _databaseDDL = databaseDDL;
            _databaseUpdateSchema = databaseUpdateSchema;
            _modelBuilder = modelBuilder;
            _minDatabaseVersion = minDatabaseVersion;
            // Timestamp attributes are not treated as row version columns in this model.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.TimestampAttributeConvention>();
        }

        public override void InitializeDatabase(TContext context)
        {
            // SQLite creates the database file when the first query opens it; the SQLite provider
            // cannot check for or create a database the way the base initializer does.
            //after this we always expect to have schema, so we check for it and create it if it is not there.
            int val = context.Database.SqlQuery<int>("SELECT count(*) FROM sqlite_master WHERE name ='DB_SCHEMA_INFO' and type='table'").FirstOrDefault();
            // No schema info table means a fresh store: run the DDL and record the version.
            if (val == 0)
            {
                context.Database.ExecuteSqlCommand(_databaseDDL);
                Seed(context);
              
            }
            else
            {
                    DbVersion = context.Database.SqlQuery<double>("SELECT Version FROM DB_SCHEMA_INFO ").FirstOrDefault();
                    var schemaInfoCount = context.Database.SqlQuery<int>("SELECT COUNT(*) FROM DB_SCHEMA_INFO").FirstOrDefault();
                    // Any version other than the expected one, older or newer, or an empty info
                    // table, triggers the update script, then the DDL, then a new version row.
                    // Exact equality on doubles is used.
                    if (_minDatabaseVersion != DbVersion || schemaInfoCount == 0)
                    {
                        context.Database.ExecuteSqlCommand(_databaseUpdateSchema);
                        context.Database.ExecuteSqlCommand(_databaseDDL);
                        Seed(context);
                    }
                
            }

        }

        protected override void Seed(TContext context)
        {
            // Adds one row per run; the update script must clear old rows or the first row read
            // may hold a stale version.
            context.Database.ExecuteSqlCommand("INSERT INTO DB_SCHEMA_INFO(Version) VALUES ({0})", _minDatabaseVersion);
        }

    }
}
