/*
 * Points the DataDirectory value at a new temp folder, builds the DB service on the
 * WorkstationContext connection, then saves one environment and reads it back. The first write
 * must have created Workstation.db, the saved row must have a key, and the schema-info table must
 * hold the minimum database version.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.Services.DB;
using Workstation.ViewModel.Services;
using Workstation.Tests.Support;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>The standard start loads the saved environments from the local store, which the first open creates.</summary>
    public class LocalStoreTests
    {
        [WindowsFact("The SQLite store's native part (SQLite.Interop.dll) ships for x86-64 Windows only, and under Mono EF cannot scan the program assembly past its WPF types.", needsX64: true)]
        public async Task SavedEnvironmentIsLoadedFromANewStore()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            var db = new DBAPIService(Mock.Of<ISettings>(s => s.DBConnectionName == "Name=WorkstationContext"));

            await db.UpsertEnvironmentDTO(new EnvironmentDTO { EnvironmentName = "Sales", DossierServerURL = "http://127.0.0.1:9/Library", UserName = "u", EncryptedPassword = "x" });
            var saved = (await db.GetEnvironments()).Single();

            Assert.True(File.Exists(Path.Combine(folder, "Workstation.db")));
            Assert.True(saved.Id > 0);
            Assert.Equal("Sales", saved.EnvironmentName);
            // IsRememberMeChecked comes back true even though the saved DTO never set it.
            Assert.True(saved.IsRememberMeChecked);
            using (var ctx = db.GetNewContext())
            {
                Assert.Equal(WorkstationContext.MinDatabaseVersion, ctx.Database.SqlQuery<double>("SELECT Version FROM DB_SCHEMA_INFO").Single());
            }
        }
    }
}
