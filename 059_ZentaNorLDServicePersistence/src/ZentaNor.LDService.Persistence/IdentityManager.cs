/*
 * Reads and updates credential records, and each call opens its own short-lived storage context.
 * One method loads a credential together with its host settings. The other marks the credential's
 * refresh token invalid and pauses synchronization for every linked cabinet in a single save.
 */
using System.Data.Entity;
using System.Linq;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;

namespace ZentaNor.LDService.Persistence
{
    public class IdentityManager : IIdentityManager
    {
        public LdServiceStorageContext.Models.Credentials GetCredentialsById(int credentialsId)
        {
            using (var dbContext = new LdServiceStorageDbContext())
            {
                // Host settings are eager-loaded because the context is disposed before the caller
                // sees the entity; an id with no match returns null.
                return dbContext.Credentials
                    .Include(c => c.HostSettings)
                    .FirstOrDefault(c => c.Id == credentialsId);
            }
        }

        public void SetInvalidRefreshTokenAndPauseCabinets(int credentialsId)
        {
            using (var dbContext = new LdServiceStorageDbContext())
            {
                var credentials = dbContext.Credentials
                    .Include(c => c.Cabinets)
                    .FirstOrDefault(c => c.Id == credentialsId);

                // An unknown id is a silent no-op: nothing is flagged and nothing is saved.
                if (credentials == null)
                {
                    return;
                }

                credentials.IsInvalidRefreshToken = true;
                foreach (var cabinet in credentials.Cabinets)
                {
                    cabinet.Settings.IsSynchronizationPaused = true;
                }

                // One SaveChanges writes the token flag and all cabinet pauses together.
                dbContext.SaveChanges();
            }
        }
    }
}
