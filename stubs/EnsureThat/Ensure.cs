// Stand-in for EnsureThat: the argument checks the suite calls, each throwing the matching ArgumentException.
using System;
using System.Collections;

namespace EnsureThat
{
    public static class Ensure
    {
        public static readonly EnsureAny Any = new EnsureAny();
        public static readonly EnsureString String = new EnsureString();
        public static readonly EnsureGuid Guid = new EnsureGuid();
        public static readonly EnsureType Type = new EnsureType();
        public static readonly EnsureComparable Comparable = new EnsureComparable();

        public static Param<T> That<T>(T value, string paramName = null) => new Param<T>(paramName, value);
    }

    public readonly struct Param<T>
    {
        public readonly string Name;
        public readonly T Value;

        public Param(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }

    public sealed class EnsureAny
    {
        public T IsNotNull<T>(T value, string paramName = null)
        {
            if (value == null)
                throw new ArgumentNullException(paramName, "Value can not be null.");
            return value;
        }

        public T IsNotDefault<T>(T value, string paramName = null) where T : struct
        {
            if (value.Equals(default(T)))
                throw new ArgumentException("Value can not be the default of its type.", paramName);
            return value;
        }
    }

    public sealed class EnsureString
    {
        public string IsNotNull(string value, string paramName = null) => Ensure.Any.IsNotNull(value, paramName);

        public string IsNotNullOrEmpty(string value, string paramName = null)
        {
            IsNotNull(value, paramName);
            if (value.Length == 0)
                throw new ArgumentException("String can not be empty.", paramName);
            return value;
        }

        public string IsNotNullOrWhiteSpace(string value, string paramName = null)
        {
            IsNotNull(value, paramName);
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("String can not be empty or white space.", paramName);
            return value;
        }

        public string IsNotEmptyOrWhiteSpace(string value, string paramName = null)
        {
            if (value != null && string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("String can not be empty or white space.", paramName);
            return value;
        }
    }

    public sealed class EnsureGuid
    {
        public Guid IsNotEmpty(Guid value, string paramName = null)
        {
            if (value == System.Guid.Empty)
                throw new ArgumentException("Guid can not be empty.", paramName);
            return value;
        }
    }

    public sealed class EnsureType
    {
        public object IsOfType(object value, Type expectedType, string paramName = null)
        {
            Ensure.Any.IsNotNull(value, paramName);
            IsOfType(value.GetType(), expectedType, paramName);
            return value;
        }

        public Type IsOfType(Type type, Type expectedType, string paramName = null)
        {
            Ensure.Any.IsNotNull(type, paramName);
            if (type != expectedType)
                throw new ArgumentException($"Expected type '{expectedType.FullName}', got '{type.FullName}'.", paramName);
            return type;
        }
    }

    public sealed class EnsureComparable
    {
        public T IsGt<T>(T value, T limit, string paramName = null) where T : IComparable<T>
        {
            if (value.CompareTo(limit) <= 0)
                throw new ArgumentOutOfRangeException(paramName, value, $"Value must be greater than {limit}.");
            return value;
        }

        public T IsGte<T>(T value, T limit, string paramName = null) where T : IComparable<T>
        {
            if (value.CompareTo(limit) < 0)
                throw new ArgumentOutOfRangeException(paramName, value, $"Value must be greater than or equal to {limit}.");
            return value;
        }

        public T IsLte<T>(T value, T limit, string paramName = null) where T : IComparable<T>
        {
            if (value.CompareTo(limit) > 0)
                throw new ArgumentOutOfRangeException(paramName, value, $"Value must be less than or equal to {limit}.");
            return value;
        }

        public T IsInRange<T>(T value, T min, T max, string paramName = null) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
                throw new ArgumentOutOfRangeException(paramName, value, $"Value must be between {min} and {max}.");
            return value;
        }
    }

    public static class EnsureArg
    {
        public static T IsNotNull<T>(T value, string paramName = null) where T : class => Ensure.Any.IsNotNull(value, paramName);

        public static string IsNotNullOrWhiteSpace(string value, string paramName = null) => Ensure.String.IsNotNullOrWhiteSpace(value, paramName);

        public static T IsGt<T>(T value, T limit, string paramName = null) where T : IComparable<T> => Ensure.Comparable.IsGt(value, limit, paramName);

        public static T IsGte<T>(T value, T limit, string paramName = null) where T : IComparable<T> => Ensure.Comparable.IsGte(value, limit, paramName);

        public static T IsInRange<T>(T value, T min, T max, string paramName = null) where T : IComparable<T> => Ensure.Comparable.IsInRange(value, min, max, paramName);
    }

    public static class ParamExtensions
    {
        public static Param<T> IsNotNull<T>(this Param<T> param) where T : class
        {
            Ensure.Any.IsNotNull(param.Value, param.Name);
            return param;
        }

        public static Param<string> IsNotNullOrEmpty(this Param<string> param)
        {
            Ensure.String.IsNotNullOrEmpty(param.Value, param.Name);
            return param;
        }

        public static Param<string> IsNotNullOrWhiteSpace(this Param<string> param)
        {
            Ensure.String.IsNotNullOrWhiteSpace(param.Value, param.Name);
            return param;
        }

        public static Param<string> IsNotEmpty(this Param<string> param)
        {
            if (param.Value != null && param.Value.Length == 0)
                throw new ArgumentException("String can not be empty.", param.Name);
            return param;
        }

        public static Param<Guid> IsNotEmpty(this Param<Guid> param)
        {
            Ensure.Guid.IsNotEmpty(param.Value, param.Name);
            return param;
        }

        public static Param<T> IsNotEmpty<T>(this Param<T> param) where T : class, ICollection
        {
            Ensure.Any.IsNotNull(param.Value, param.Name);
            if (param.Value.Count == 0)
                throw new ArgumentException("Collection can not be empty.", param.Name);
            return param;
        }

        public static Param<bool> IsTrue(this Param<bool> param)
        {
            if (!param.Value)
                throw new ArgumentException("Expected an expression that evaluates to true.", param.Name);
            return param;
        }

        public static Param<T> IsEqualTo<T>(this Param<T> param, T expected)
        {
            if (!Equals(param.Value, expected))
                throw new ArgumentException($"Value is not equal to {expected}.", param.Name);
            return param;
        }

        public static Param<T> IsGt<T>(this Param<T> param, T limit) where T : IComparable<T>
        {
            Ensure.Comparable.IsGt(param.Value, limit, param.Name);
            return param;
        }

        public static Param<T> IsGte<T>(this Param<T> param, T limit) where T : IComparable<T>
        {
            Ensure.Comparable.IsGte(param.Value, limit, param.Name);
            return param;
        }

        public static Param<T> IsLte<T>(this Param<T> param, T limit) where T : IComparable<T>
        {
            Ensure.Comparable.IsLte(param.Value, limit, param.Name);
            return param;
        }
    }
}
