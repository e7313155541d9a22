using System;
using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.IO;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>Entity Framework finds the provider services for the local store's connection, as the program's own
    /// configuration (src/App.config, built beside the program as Workstation.exe.config) sets it up. No database is opened.</summary>
    public class EntityProviderTests
    {
        [Fact]
        public void TheLocalStoreConnectionFindsItsEntityFrameworkProvider()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var program = AppDomain.CreateDomain("Workstation", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, "Workstation.exe.config") });
            try
            {
                program.DoCallBack(ResolveTheProviderServices);
                Assert.Equal("System.Data.SQLite.EF6.SQLiteProviderServices", program.GetData("services"));
            }
            finally
            {
                AppDomain.Unload(program);
            }
        }

        /// <summary>EF's own steps: the connection's factory from its provider name, then the provider services for the connection.</summary>
        static void ResolveTheProviderServices()
        {
            // Else the connection's constructor hooks SQLite's native log, and the native part need not be on this machine.
            Environment.SetEnvironmentVariable("No_SQLiteLog", "1");
            try
            {
                var setting = ConfigurationManager.ConnectionStrings["WorkstationContext"];
                using (var connection = DbConfiguration.DependencyResolver.GetService<DbProviderFactory>(setting.ProviderName).CreateConnection())
                {
                    AppDomain.CurrentDomain.SetData("services", DbProviderServices.GetProviderServices(connection).GetType().FullName);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("No_SQLiteLog", null);
            }
        }
    }
}
