// Stand-in for Z.EntityFramework.Plus (EF6): IQueryable<T>.Delete() deletes the rows the query selects, batch by batch,
// through the DbContext that the query came from (EntityFramework 6 does the deleting).
using System;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace Z.EntityFramework.Plus
{
    public class BatchDelete
    {
        public int BatchSize { get; set; } = 4000;
    }

    public static class BatchDeleteExtensions
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static int Delete<T>(this IQueryable<T> query) where T : class => Delete(query, null);

        public static int Delete<T>(this IQueryable<T> query, Action<BatchDelete> batchDeleteBuilder) where T : class
        {
            var options = new BatchDelete();
            batchDeleteBuilder?.Invoke(options);
            if (options.BatchSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(BatchDelete.BatchSize));

            var context = GetDbContext(query);
            var set = context.Set<T>();
            var deleted = 0;
            while (true)
            {
                var batch = query.Take(options.BatchSize).ToList();
                if (batch.Count == 0)
                    break;

                set.RemoveRange(batch);
                context.SaveChanges();
                deleted += batch.Count;
                if (batch.Count < options.BatchSize)
                    break;
            }

            return deleted;
        }

        // A query made from a DbSet is a DbQuery<T>, whose internal query knows the DbContext that owns it.
        internal static DbContext GetDbContext<T>(IQueryable<T> query)
        {
            var internalQuery = query.GetType().GetProperty("InternalQuery", Members)?.GetValue(query);
            var internalContext = internalQuery?.GetType().GetProperty("InternalContext", Members)?.GetValue(internalQuery);
            return internalContext?.GetType().GetProperty("Owner", Members)?.GetValue(internalContext) as DbContext
                ?? throw new NotSupportedException("Delete() needs a query made from a DbSet of an Entity Framework 6 DbContext.");
        }
    }
}
