/*
 * Pairs a value with an IsSet flag so request code sends a field only when it was set; Unset is
 * the default struct with IsSet false, and the mapping Set yields Unset for a null source.
 */
using System;

namespace ZentaNor.Rest.Client.Common
{
    /// <summary>A request field that is sent only when it is set.</summary>
    public struct OptionalNdRequestField<T>
    {
        private OptionalNdRequestField(T value)
        {
            Value = value;
            IsSet = true;
        }

        public bool IsSet { get; }

        public T Value { get; }

        public static OptionalNdRequestField<T> Unset => default;

        public static OptionalNdRequestField<T> Set(T value) => new OptionalNdRequestField<T>(value);

        public static OptionalNdRequestField<T> Set<TSource>(TSource? source, Func<TSource, T> map) where TSource : struct
            => source.HasValue ? Set(map(source.Value)) : Unset;
    }
}
