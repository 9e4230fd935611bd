using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;

namespace ZentaNor.Client.Dal.Repositories.Interfaces
{
    /// <summary>
    /// A collection of the local database, read and written through the connection of its unit of work
    /// </summary>
    public interface IDataBaseRepository<TEntity> where TEntity : class
    {
        void InitializeDataBaseConnection(ILiteDatabase connection);

        /// <summary>
        /// Loads the referenced documents of the given member with every later read of this repository
        /// </summary>
        IDataBaseRepository<TEntity> Include<TKey>(Expression<Func<TEntity, TKey>> keySelector);

        IEnumerable<TEntity> Get(Expression<Func<TEntity, bool>> filter = null,
                                 Func<IEnumerable<TEntity>, IOrderedEnumerable<TEntity>> orderBy = null,
                                 int? count = null);

        TEntity GetFirstOrDefault(Expression<Func<TEntity, bool>> filter = null);

        TEntity GetById(BsonValue id);

        bool Any(Expression<Func<TEntity, bool>> filter = null);

        int Count(Expression<Func<TEntity, bool>> filter = null);

        void Insert(TEntity entity);

        void InsertMany(IEnumerable<TEntity> entities);

        bool Update(TEntity entity);

        bool Upsert(TEntity entity);

        /// <summary>
        /// Lets the caller take over the identity of the entity that matches the filter, then inserts or updates the entity
        /// </summary>
        bool Upsert(TEntity entity, Expression<Func<TEntity, bool>> existingEntityFilter, Action<TEntity> onExistingEntity);

        bool Delete(BsonValue id);

        int DeleteMany(Expression<Func<TEntity, bool>> filter);
    }
}
