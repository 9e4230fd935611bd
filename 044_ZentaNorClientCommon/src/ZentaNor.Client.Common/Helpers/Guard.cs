using System;
using System.Linq.Expressions;

namespace ZentaNor.Client.Common.Helpers
{
    public static class Guard
    {
        /// <summary>
        /// Guards against an argument having a null value,
        /// throwing ArgumentNullException if true.
        /// </summary>
        /// <param name="param">The argument value to test.</param>
        /// <param name="paramName">The param name.</param>
        public static void ArgumentNotNull(object param, string paramName)
        {
            if (param == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Guards against an argument having a null value,
        /// throwing ArgumentNullException if true.
        /// </summary>
        /// <typeparam name="T">The type of the value instance that is being checked.</typeparam>
        /// <param name="reference">A lambda that names the parameter being checked.</param>
        /// <param name="value">The argument value to test.</param>
        public static void ArgumentNotNull<T>(Expression<Func<T>> reference, T value)
        {
            // For a non-nullable value type T, this is never true, so the method never throws.
            if (value == null)
            {
                throw new ArgumentNullException(GetParameterName(reference), "Parameter cannot be null.");
            }
        }

        /// <summary>
        /// Guards against an argument having a null or empty string value,
        /// throwing ArgumentNullException or ArgumentException if true.
        /// </summary>
        /// <param name="reference">A lambda that names the parameter being checked.</param>
        /// <param name="value">The argument value to test.</param>
        public static void NotNullOrEmpty(Expression<Func<string>> reference, string value)
        {
            // The null check comes first so that reading Length cannot fail.
            ArgumentNotNull(reference, value);
            if (value.Length == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
            }
        }

        /// <summary>
        /// Guards against an argument having a zero value,
        /// throwing ArgumentException if true.
        /// </summary>
        /// <param name="reference">A lambda that names the parameter being checked.</param>
        /// <param name="value">The argument value to test.</param>
        public static void NotZero(Expression<Func<int>> reference, int value)
        {
            if (value == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
            }
        }

        /// <summary>
        /// Null throws ArgumentNullException and "" throws ArgumentException. Whitespace-only
        /// strings pass.
        /// </summary>
        public static void ArgumentNotNullOrEmpty(string param, string paramName)
        {
            if (param != null)
            {
                if (string.IsNullOrEmpty(param))
                {
                    throw new ArgumentException(paramName);
                }
            }
            else
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Works only when the lambda body is a member access, as in () =&gt; param. Any other
        /// shape makes rootExpression null, and reading Member then throws.
        /// </summary>
        private static string GetParameterName(Expression reference)
        {
            // assuming the delegate just returns "() => paramName" so we type
            // cast as such to get to the underlying parameter
            MemberExpression rootExpression = (((LambdaExpression) reference).Body as MemberExpression);
            return rootExpression.Member.Name;
        }
    }
}
