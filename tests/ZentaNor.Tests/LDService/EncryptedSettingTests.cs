using System.Security.Principal;
using Xunit;
using ZentaNor.LDService.Common.Encryption;

namespace ZentaNor.Tests.LDService
{
    // Jobs E2/E5: the installer encrypts the service's connection string for the account the service runs under, and the
    // service reads it back.
    public class EncryptedSettingTests
    {
        private const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=valsaLia;Integrated Security=SSPI";

        [Fact]
        public void SettingEncryptedForTheServiceAccountIsReadBack()
        {
            // LocalSystem's SID is the account here, and the same account is given to both the
            // encrypting and the decrypting Encryptor.
            var localSystem = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            var encrypted = new Encryptor(localSystem).Encrypt(ConnectionString);

            // The encrypted text must not hold the catalog name in clear.
            Assert.DoesNotContain("valsaLia", encrypted);
            Assert.Equal(ConnectionString, new Encryptor(localSystem).Decrypt(encrypted));

            // A setting written in clear (not base 64) is read as it is.
            Assert.Equal(ConnectionString, new Encryptor(localSystem).Decrypt(ConnectionString));
        }
    }
}
