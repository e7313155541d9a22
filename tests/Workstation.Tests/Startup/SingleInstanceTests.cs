using Workstation.View.Utils;
using Workstation.Tests.Support;
using Xunit;

namespace Workstation.Tests.Startup
{
    /// <summary>
    /// A second launch finds the first one's named mutex taken (and so hands its arguments over
    /// the named pipe); once the first cleans up, a new launch runs on its own. The pipe hand-over
    /// itself lives in AppViewModel, which needs the WPF application (Windows only).
    /// </summary>
    public class SingleInstanceTests
    {
        [WindowsFact("The mutex name carries the Windows user's SID (WindowsIdentity.User), which Mono does not implement.")]
        public void SecondLaunchSeesTheFirstUntilItCleansUp()
        {
            var first = new SingleInstanceHelper();
            var second = new SingleInstanceHelper();
            try
            {
                Assert.True(first.isThisTheOnlyInstanceRunning());
                Assert.False(second.isThisTheOnlyInstanceRunning());
                Assert.False(second.isThisTheOnlyInstanceRunning());
            }
            finally
            {
                second.CleanUp();
                first.CleanUp();
            }

            var third = new SingleInstanceHelper();
            Assert.True(third.isThisTheOnlyInstanceRunning());
            third.CleanUp();
        }
    }
}
