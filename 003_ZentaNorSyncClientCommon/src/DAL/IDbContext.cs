/*
 * Minimal context abstraction that gives generic entity sets and change-tracking entries for any
 * entity class.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public interface IDbContext
    {
        DbSet<TEntity> Set<TEntity>() where TEntity : class;
        
        DbEntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class;
    }
}
