/*
 * Writes connection-file JSON to a temporary file and reads it back through
 * StartupEnvironmentService.GetEnvironmentFromFile. A well-formed file must fill the environment's
 * name, server URL and authentication mode, and a truncated file or an empty one must each throw.
 */
using System;
using System.IO;
using Workstation.Model.DTO;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>A connection file given at start fills the connection dialog from its JSON.</summary>
    public class ConnectionFileTests
    {
        [Fact]
        public void ConnectionFileGivesTheEnvironment()
        {
            var file = WriteFile("{\"environmentName\":\"Sales\",\"dossierServerURL\":\"http://127.0.0.1:8080/Library\",\"authenticationMode\":16}");

            var env = new StartupEnvironmentService().GetEnvironmentFromFile(new Uri(file));

            Assert.Equal("Sales", env.EnvironmentName);
            Assert.Equal("http://127.0.0.1:8080/Library", env.DossierServerURL);
            Assert.Equal(AuthenticationMode.LDAP, env.AuthenticationMode);
        }

        /// <summary>
        /// An empty file is expected to surface as ArgumentNullException rather than as a JSON
        /// error. Assert.IsAssignableFrom also accepts any subtype of the listed exception.
        /// </summary>
        [Theory]
        [InlineData("{\"environmentName\":", typeof(Newtonsoft.Json.JsonException))]
        [InlineData("", typeof(ArgumentNullException))]
        public void BadConnectionFileIsRefused(string content, Type error)
        {
            var file = WriteFile(content);

            var thrown = Record.Exception(() => new StartupEnvironmentService().GetEnvironmentFromFile(new Uri(file)));

            Assert.IsAssignableFrom(error, thrown);
        }

        private static string WriteFile(string content)
        {
            // A fresh GUID file name keeps runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mstrc");
            File.WriteAllText(file, content);
            return file;
        }
    }
}
