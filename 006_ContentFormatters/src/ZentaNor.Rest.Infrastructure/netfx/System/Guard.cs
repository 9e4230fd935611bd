using System;
using System.Linq.Expressions;

namespace ZentaNor.Rest.Infrastructure.netfx.System
{
    /// <summary>
    /// Argument checks that name the checked parameter by a lambda: <c>Guard.NotNull(() => value, value)</c>.
    /// </summary>
    public static class Guard
    {
        /// <summary>
        /// Guards against an argument having a null value, throwing ArgumentNullException if true.
        /// </summary>
        public static void NotNull<T>(Expression<Func<T>> reference, T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(GetParameterName(reference), "Parameter cannot be null.");
            }
        }

        /// <summary>
        /// Guards against an argument having a null or empty string value,
        /// throwing ArgumentNullException or ArgumentException if true.
        /// </summary>
        public static void NotNullOrEmpty(Expression<Func<string>> reference, string value)
        {
            NotNull(reference, value);
            // value is known to be non-null here because NotNull has passed.
            if (value.Length == 0)
            {
                throw new ArgumentException("Parameter cannot be empty.", GetParameterName(reference));
            }
        }

        /// <summary>
        /// Guards against an argument having a null or empty string value; the value is read from the lambda.
        /// </summary>
        public static void NotNullOrEmpty(Expression<Func<string>> reference)
        {
            // The lambda is compiled on each call to read the value; the overloads that take the
            // value skip that cost.
            NotNullOrEmpty(reference, reference.Compile()());
        }

        /// <summary>
        /// Guards against an argument having a null, empty or white space string value.
        /// </summary>
        public static void NotNullOrEmptyOrWhiteSpace(Expression<Func<string>> reference, string value)
        {
            NotNullOrEmpty(reference, value);
            // Null and empty are reported first by NotNullOrEmpty, so this exception is only for
            // whitespace text such as " ".
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Parameter cannot be white space.", GetParameterName(reference));
            }
        }

        /// <summary>
        /// Guards against an argument that does not pass <paramref name="validate"/>, throwing ArgumentException if true.
        /// </summary>
        public static void IsValid<T>(Expression<Func<T>> reference, T value, Func<T, bool> validate, string message)
        {
            // validate gets the value as given, null included.
            if (!validate(value))
            {
                throw new ArgumentException(message, GetParameterName(reference));
            }
        }

        /// <summary>
        /// Guards against an argument that does not pass <paramref name="validate"/>; the value is read from the lambda.
        /// </summary>
        public static void IsValid<T>(Expression<Func<T>> reference, Func<T, bool> validate, string message)
        {
            IsValid(reference, reference.Compile()(), validate, message);
        }

        /// <summary>
        /// For () =&gt; name the body is a MemberExpression whose member is the captured parameter,
        /// so its name is given. Any other lambda gives its expression text instead.
        /// </summary>
        private static string GetParameterName(LambdaExpression reference)
        {
            // the lambda just returns "() => paramName"
            return (reference.Body as MemberExpression)?.Member.Name ?? reference.Body.ToString();
        }
    }
}
