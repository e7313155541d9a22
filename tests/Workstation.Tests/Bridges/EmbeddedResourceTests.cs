/*
 * Checks that each web page, script and manifest resource the bridges and windows ask for is
 * present in the build. Embedded URLs go through EmbeddedSchemeHandler and local tool URLs through
 * LocalSchemeHandler, and each passes only when the handler's Stream has content. The script and
 * page names are checked directly against the assembly's manifest.
 */
using System.IO;
using CefSharp;
using Moq;
using Workstation.Utils;
using Workstation.Utils.WebHandlers;
using Xunit;

namespace Workstation.Tests.Bridges
{
    /// <summary>The web files the bridges and windows load resolve under the names the code asks for.</summary>
    public class EmbeddedResourceTests
    {
        /// <summary>
        /// Runs the handler on a mocked request that carries only the URL; the return value of
        /// ProcessRequestAsync is ignored and the test reads the handler's Stream after the call.
        /// </summary>
        private static ResourceHandler Serve(ResourceHandler handler, string url)
        {
            var request = new Mock<IRequest>();
            request.Setup(r => r.Url).Returns(url);
            handler.ProcessRequestAsync(request.Object, Mock.Of<ICallback>());
            return handler;
        }

        [Fact]
        public void TheProgramsWebFilesResolve()
        {
            var embeddedPages = new[]
            {
                Constants.WEB_ERROR_PAGE_URL,
                "embedded://Assets/Embedded/CoverPageEditor.html",
                "embedded://Assets/Embedded/JavaScript/RowLevelFilterEditor.js",
                "embedded://Assets/Embedded/JavaScript/VLDBEditor.js",
                "embedded://Assets/Embedded/JavaScript/VLDBSummary.js",
                string.Format(Constants.PLATFORM_ANALYTICS_URL, "https://127.0.0.1:1") + "?ObjectId=1&ProjectId=2",
            };
            foreach (var url in embeddedPages)
            {
                var served = Serve(new EmbeddedSchemeHandler(), url);
                // A null Stream makes the comparison false, so a missing resource fails with its
                // URL as the message.
                Assert.True(served.Stream?.Length > 0, url);
            }

            var scripts = new[]
            {
                Constants.JAVASCRIPT_UTILITIES_PATH,
                "Workstation.Assets.Embedded.JavaScript.Dist.workstation.js",
                "Workstation.Assets.Embedded.JavaScript.Dist.ws-hypercard-win.js",
                "Workstation.Assets.Embedded.WebError.html",
            };
            foreach (var name in scripts)
            {
                Assert.True(AssemblyHelpers.GetInstance().GetManifestResourceInfo(name) != null, name);
            }

            // The row-level filter editor's address comes from the message the program builds,
            // here with null arguments and a no-op callback, so the test follows whatever address
            // that message holds.
            foreach (var url in new[] { new View.Services.CreateRowLevelFilterEditorMessage(null, null, null, s => { }).AddressToOpen.ToString(), $"{Constants.TOOLS_CODE_URL}/index.html#/vldb/summary" })
            {
                var served = Serve(new LocalSchemeHandler(), url);
                Assert.True(served.Stream?.Length > 0, url);
            }
        }
    }
}
