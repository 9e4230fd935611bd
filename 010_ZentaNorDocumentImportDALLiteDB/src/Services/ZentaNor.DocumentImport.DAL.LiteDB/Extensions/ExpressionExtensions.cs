/*
 * Merges two predicate expression trees into one lambda with a single parameter. The second
 * predicate's body is rewritten by a visitor that swaps its parameter for the first one's.
 */
using System;
using System.Linq.Expressions;

namespace ZentaNor.DocumentImport.DAL.LiteDB.Extensions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Joins two predicates with a logical AND, the second one rebound to the parameter of the first.
        /// </summary>
        public static Expression<Func<T, bool>> AndAlso<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var parameter = left.Parameters[0];
            // Without the swap, the right body would still use its own parameter, which the new
            // lambda does not declare, and compiling the tree would fail.
            var rightBody = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);

            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, rightBody), parameter);
        }

        private class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression from;
            private readonly ParameterExpression to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                this.from = from;
                this.to = to;
            }

            /// <summary>
            /// Matches by reference, so any other parameter, such as one of a nested lambda, stays
            /// as it is.
            /// </summary>
            protected override Expression VisitParameter(ParameterExpression node) => node == from ? to : base.VisitParameter(node);
        }
    }
}
