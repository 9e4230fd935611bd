/*
 * Declares two operations on stored credentials, both keyed by an int credentials id.
 */
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

namespace ZentaNor.LDService.Persistence
{
    public interface IIdentityManager
    {
        Credentials GetCredentialsById(int credentialsId);

        void SetInvalidRefreshTokenAndPauseCabinets(int credentialsId);
    }
}
