/*
 * Loads a certificate from a file path in a way that depends on the running OS, using a password
 * built from two constant parts. On Windows it reads the file's bytes and imports them into the
 * user key set; any failure there is caught and null is returned. On other platforms it opens the
 * path directly, so load errors reach the caller.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace ZentaNor.NdClickServer.Infrastructure.Helpers
{
    static class CertificateHelper
    {
        const string CertificatePass1 = "CERTIFICATE_PASSWORD_PART_1";
        const string CertificatePass2 = "CERTIFICATE_PASSWORD_PART_2";

        public static X509Certificate2 GetOSSpecificCertificate(string certificatePath)
        {
            return IsTargetOSWindows() ? GetWindowsCertificate(certificatePath) : GetMacCertificate(certificatePath);
        }

        private static X509Certificate2 GetWindowsCertificate(string certificatePath)
        {
            try
            {
                return new X509Certificate2(System.IO.File.ReadAllBytes(certificatePath), GetCertificatePass(), X509KeyStorageFlags.UserKeySet);
            }
            catch
            {
                return null;
            }
        }

        private static X509Certificate2 GetMacCertificate(string certificatePath)
        {
            return new X509Certificate2(certificatePath, GetCertificatePass());
        }

        private static bool IsTargetOSWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        /// <summary>
        /// The two parts are joined in declared order, and both loaders use the result.
        /// </summary>
        private static string GetCertificatePass()
        {
            return CertificatePass1 + CertificatePass2;
        }
    }
}
