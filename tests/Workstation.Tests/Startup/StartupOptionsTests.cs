/*
 * Calls StartupOptions.GetOptions on sample argument arrays and checks which options survive. In
 * developer mode the locale, debug port and test URL are read in long, short and slash forms;
 * outside it only the file path is kept. A value that fails to parse leaves the result empty, and
 * -h sets ShouldTerminate.
 */
using Workstation.ViewModel.Classes;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>The command line read at start (and again for a second launch's arguments).</summary>
    public class StartupOptionsTests
    {
        [Fact]
        public void DeveloperModeReadsLocalePortUrlAndFile()
        {
            var options = StartupOptions.GetOptions(new[] { "--locale=de-DE", "-p", "9222", "/url=http://127.0.0.1:9/page", @"C:\conn\server.mstrc" }, isDeveloperMode: true);

            // 1031 is the Windows locale id of de-DE, the culture given on the command line.
            Assert.Equal(1031, options.Locale.LCID);
            Assert.Equal(9222, options.RemoteDebugPort);
            Assert.Equal("http://127.0.0.1:9/page", options.TestUrl);
            Assert.Equal(@"C:\conn\server.mstrc", options.FileLocation);
            Assert.False(options.ShouldTerminate);
        }

        [Fact]
        public void OutsideDeveloperModeOnlyTheFileSurvives()
        {
            var options = StartupOptions.GetOptions(new[] { "-l", "1036", "-p", "9222", "-u", "http://127.0.0.1:9/", "a.evrelor" });

            Assert.Null(options.Locale);
            Assert.Null(options.RemoteDebugPort);
            Assert.Null(options.TestUrl);
            Assert.Equal("a.evrelor", options.FileLocation);
        }

        [Fact]
        public void BadOptionAbandonsTheParse()
        {
            // The port fails to parse as a number, so even the valid file path after it is
            // dropped.
            var options = StartupOptions.GetOptions(new[] { "--port=notanumber", "a.evrelor" }, isDeveloperMode: true);

            Assert.Null(options.FileLocation);
            Assert.Null(options.RemoteDebugPort);
        }

        [Fact]
        public void HelpAsksToTerminate()
        {
            Assert.True(StartupOptions.GetOptions(new[] { "-h" }).ShouldTerminate);
        }
    }
}
