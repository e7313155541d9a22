using Workstation.Utils.Secure;
using Xunit;

namespace Workstation.Tests.Cloud
{
    /// <summary>The cloud password is kept encrypted in the settings and read back.</summary>
    public class CloudPasswordTests
    {
        [Fact]
        public void EncryptedPasswordDecryptsToTheSameSecret()
        {
            var password = "s3cr€t pass".ToSecureString();

            string stored = password.Encrypt();

            Assert.DoesNotContain("s3cr", stored);
            Assert.True(stored.Decrypt().IsEqualTo(password));
            Assert.False("other".ToSecureString().IsEqualTo(password));
        }
    }
}
