// Stand-in for Z.EntityFramework.Plus (EF6): query.IncludeFilter(x => x.Children.Where(...)) makes each entity that the
// query gives back hold in that collection only the children the filter selects, loaded by EF6 through the query's DbContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Z.EntityFramework.Plus
{
    /// <summary>
    /// Wraps the query so that each entity coming out of it, whether enumerated or returned by a
    /// single-result call such as First, gets its navigation collection loaded through the owning
    /// DbContext with only the children the Where predicate admits, and then marked as loaded.
    /// Queries built on top of it with the same element type stay wrapped.
    /// </summary>
    public static class QueryIncludeFilterExtensions
    {
        public static IQueryable<T> IncludeFilter<T, TChild>(this IQueryable<T> query, Expression<Func<T, IEnumerable<TChild>>> filter)
            where T : class where TChild : class
        {
            var context = BatchDeleteExtensions.GetDbContext(query);
            var where = filter.Body as MethodCallExpression;
            var navigation = (where != null ? where.Arguments[0] : filter.Body) as MemberExpression
                ?? throw new NotSupportedException("IncludeFilter() takes a collection navigation property, with or without Where(...).");
            var predicate = (Expression<Func<TChild, bool>>)where?.Arguments[1];

            return new IncludeFilterQuery<T>(query, entity =>
            {
                var collection = context.Entry(entity).Collection<TChild>(navigation.Member.Name);
                (predicate == null ? collection.Query() : collection.Query().Where(predicate)).Load();
                collection.IsLoaded = true;
            });
        }

        // The query as it goes on: an entity that comes out of it (enumerated, or First/Single...) gets its filtered children.
        private sealed class IncludeFilterQuery<T> : IQueryable<T>, IQueryProvider
        {
            private readonly IQueryable<T> query;
            private readonly Action<T> load;

            public IncludeFilterQuery(IQueryable<T> query, Action<T> load)
            {
                this.query = query;
                this.load = load;
            }

            public Type ElementType => typeof(T);

            public Expression Expression => query.Expression;

            public IQueryProvider Provider => this;

            public IEnumerator<T> GetEnumerator()
            {
                var entities = query.ToList();
                entities.ForEach(load);
                return entities.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
            {
                var created = query.Provider.CreateQuery<TElement>(expression);
                return created is IQueryable<T> same ? (IQueryable<TElement>)(object)new IncludeFilterQuery<T>(same, load) : created;
            }

            public IQueryable CreateQuery(Expression expression) => query.Provider.CreateQuery(expression);

            public TResult Execute<TResult>(Expression expression) => (TResult)Loaded(query.Provider.Execute<TResult>(expression));

            public object Execute(Expression expression) => Loaded(query.Provider.Execute(expression));

            private object Loaded(object result)
            {
                if (result is T entity)
                    load(entity);
                return result;
            }
        }
    }
}
