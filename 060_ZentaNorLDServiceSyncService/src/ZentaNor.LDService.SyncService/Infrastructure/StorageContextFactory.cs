/*
 * Each call returns a new storage context, owned by the caller and disposed there, as the using
 * blocks in JobServicePreRunner do.
 */
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    internal class StorageContextFactory : IStorageContextFactory
    {
        public LdServiceStorageDbContext GetStorageContext()
        {
            return new LdServiceStorageDbContext();
        }
    }
}
