/*
 * Opens an LdServiceStorageDbContext; the jobs dispose each one with using.
 */
using ZentaNor.LDService.Persistence.LdServiceStorageContext;

namespace ZentaNor.LDService.SyncService.Infrastructure.Interfaces
{
    public interface IStorageContextFactory
    {
        LdServiceStorageDbContext GetStorageContext();
    }
}
