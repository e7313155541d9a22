using System;
using System.Threading.Tasks;
using Xunit;

namespace Workstation.Tests.Support
{
    /// <summary>Waits (up to 5 s) for what a job does without being awaited: a fire-and-forget command or lookup.</summary>
    internal static class Poll
    {
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) await Task.Delay(25);
            Assert.True(condition());
        }
    }
}
