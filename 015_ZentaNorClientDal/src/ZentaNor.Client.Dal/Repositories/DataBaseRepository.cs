/*
 * Wraps one LiteDB collection per repository. InitializeDataBaseConnection must run first to bind
 * the collection from the connection. After that, every filtered read goes through Find, which
 * hands the filter to LiteDB when LiteDB can translate it and otherwise scans all documents in
 * memory. Include replaces the bound collection, so included references apply to every later read
 * until the connection is initialized again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;
using ZentaNor.Client.Dal.Repositories.Interfaces;

namespace ZentaNor.Client.Dal.Repositories
{
    /// <summary>
    /// Base class of the repositories: one LiteDB collection, named by the repository
    /// </summary>
    public abstract class DataBaseRepository<TEntity> : IDataBaseRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// This is null until InitializeDataBaseConnection runs, and every other member that
        /// touches the collection throws before then.
        /// </summary>
        private ILiteCollection<TEntity> collection;

        protected abstract string CollectionName { get; }

        public void InitializeDataBaseConnection(ILiteDatabase connection)
        {
            // The collection is taken anew here, which also drops any Include applied before.
            collection = connection.GetCollection<TEntity>(CollectionName);
        }

        public IDataBaseRepository<TEntity> Include<TKey>(Expression<Func<TEntity, TKey>> keySelector)
        {
            // LiteDB's Include returns a new collection view. Storing it back makes the include
            // persist and lets calls chain, as in Include(x => x.A).Include(x => x.B).
            collection = collection.Include(keySelector);
            return this;
        }

        public IEnumerable<TEntity> Get(Expression<Func<TEntity, bool>> filter = null,
                                        Func<IEnumerable<TEntity>, IOrderedEnumerable<TEntity>> orderBy = null,
                                        int? count = null)
        {
            var entities = Find(filter);
            if (orderBy != null)
            {
                // Ordering runs in memory on the documents that Find returned.
                entities = orderBy(entities);
            }

            if (count.HasValue)
            {
                // Take is applied after ordering, so count 5 over 12 ordered matches keeps the
                // first 5.
                entities = entities.Take(count.Value);
            }

            // The whole result is materialized here while the connection is still open.
            return entities.ToList();
        }

        /// <summary>
        /// With no ordering, which of several matches comes first depends on LiteDB's scan or index
        /// order.
        /// </summary>
        public TEntity GetFirstOrDefault(Expression<Func<TEntity, bool>> filter = null) => Find(filter).FirstOrDefault();

        public TEntity GetById(BsonValue id) => collection.FindById(id);

        public bool Any(Expression<Func<TEntity, bool>> filter = null) => Find(filter).Any();

        public int Count(Expression<Func<TEntity, bool>> filter = null) => Find(filter).Count();

        /// <summary>
        /// For Guid ids marked BsonId(true), LiteDB assigns the id during this insert.
        /// </summary>
        public void Insert(TEntity entity) => collection.Insert(entity);

        public void InsertMany(IEnumerable<TEntity> entities)
        {
            // A null sequence is ignored instead of being passed to LiteDB.
            if (entities != null)
            {
                collection.InsertBulk(entities);
            }
        }

        /// <summary>
        /// This returns false when no document has the entity's id.
        /// </summary>
        public bool Update(TEntity entity) => collection.Update(entity);

        /// <summary>
        /// This returns true when the entity was inserted and false when an existing document was
        /// updated.
        /// </summary>
        public bool Upsert(TEntity entity) => collection.Upsert(entity);

        public bool Upsert(TEntity entity, Expression<Func<TEntity, bool>> existingEntityFilter, Action<TEntity> onExistingEntity)
        {
            // The lookup lets the callback act on the match, for example by copying its id into
            // entity. The upsert below goes only by entity's own id, so without such a copy a new
            // document is added beside the match.
            var existingEntity = GetFirstOrDefault(existingEntityFilter);
            if (existingEntity != null)
            {
                onExistingEntity(existingEntity);
            }

            return collection.Upsert(entity);
        }

        public bool Delete(BsonValue id) => collection.Delete(id);

        public int DeleteMany(Expression<Func<TEntity, bool>> filter)
        {
            // Each match is mapped to a BSON document only to read its _id, because the filter may
            // have been evaluated in memory. ToList finishes the query before any delete runs.
            var ids = Find(filter).Select(entity => BsonMapper.Global.ToDocument(entity)["_id"]).ToList();
            // Only deletes that found their id are counted, so 3 ids with one already gone return
            // 2.
            return ids.Count(id => collection.Delete(id));
        }

        private IEnumerable<TEntity> Find(Expression<Func<TEntity, bool>> filter)
        {
            if (filter == null)
            {
                // With no filter, every document of the collection is returned.
                return collection.FindAll();
            }

            BsonExpression predicate;
            try
            {
                // A translated expression runs inside LiteDB and can use indexes; an
                // untranslatable one throws, which leads to the fallback below.
                predicate = BsonMapper.Global.GetExpression(filter);
            }
            catch (Exception)
            {
                // LiteDB does not translate every predicate (e.g. one that looks into a list of the caller): it is evaluated here
                return collection.FindAll().Where(filter.Compile());
            }

            return collection.Find(predicate);
        }
    }
}
