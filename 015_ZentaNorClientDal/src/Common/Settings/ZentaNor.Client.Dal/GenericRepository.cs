/*
 * Generic data access over one entity set of an IDbContext. The constructor takes the set once.
 * Queries build on it and run immediately through ToList or FirstOrDefault. Insert, Delete and
 * Update only change tracked state in the shared context, and nothing here calls SaveChanges, so
 * those edits reach the database only when that context is saved.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

using ZentaNor.Client.Dal.Abstract;

namespace ZentaNor.Client.Dal
{
    public class GenericRepository<TEntity> where TEntity : class
    {
        private readonly IDbContext storage;
        protected readonly System.Data.Entity.DbSet<TEntity> dbSet;

        public GenericRepository(IDbContext storage)
        {
            this.storage = storage;
            dbSet = storage.Set<TEntity>();
        }

        public virtual IEnumerable<TEntity> Get(
            Expression<Func<TEntity, bool>> filter = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            string includeProperties = "")
        {
            IQueryable<TEntity> query = dbSet;

            if (filter != null)
                query = query.Where(filter);

            // includeProperties is a comma-separated list of navigation paths, and each one is
            // added as an Include. Empty entries are dropped, so "Owner,,Tags" gives two includes.
            if (!string.IsNullOrEmpty(includeProperties))
                query = includeProperties
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Aggregate(query, (current, includeProperty) => current.Include(includeProperty));

            // ToList runs the query here, so the caller gets a fixed list rather than a deferred
            // query.
            return orderBy != null ? orderBy(query).ToList() : query.ToList();
        }

        public virtual TEntity GetFirstOrDefault(
            Expression<Func<TEntity, bool>> filter = null,
            string includeProperties = "")
        {
            IQueryable<TEntity> query = dbSet;

            if (!string.IsNullOrEmpty(includeProperties))
                query = includeProperties
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Aggregate(query, (current, includeProperty) => current.Include(includeProperty));

            return filter != null ? query.FirstOrDefault(filter) : query.FirstOrDefault();
        }

        /// <summary>
        /// Find returns an entity the context already tracks without querying the database, and
        /// returns null when no row matches the key values.
        /// </summary>
        public virtual TEntity GetByID(params object[] id)
        {
            return dbSet.Find(id);
        }

        public virtual void Insert(TEntity entity)
        {
            dbSet.Add(entity);
        }

        public virtual void Delete(params object[] id)
        {
            TEntity entityToDelete = dbSet.Find(id);
            Delete(entityToDelete);
        }

        /// <summary>
        /// A detached entity is attached first, because its state can only be set to Deleted once
        /// the context tracks it.
        /// </summary>
        public virtual void Delete(TEntity entityToDelete)
        {
            if (storage.Entry(entityToDelete).State == System.Data.Entity.EntityState.Detached)
                dbSet.Attach(entityToDelete);

            storage.Entry(entityToDelete).State = System.Data.Entity.EntityState.Deleted;
            dbSet.Remove(entityToDelete);
        }

        /// <summary>
        /// Attaching the entity and marking it Modified makes SaveChanges write every mapped
        /// property, not just the ones that changed.
        /// </summary>
        public virtual void Update(TEntity entityToUpdate)
        {
            dbSet.Attach(entityToUpdate);
            storage.Entry(entityToUpdate).State = System.Data.Entity.EntityState.Modified;
        }

        public virtual int Count(Expression<Func<TEntity, bool>> filter = null)
        {
            return filter != null ? dbSet.Count(filter) : dbSet.Count();
        }
    }
}
