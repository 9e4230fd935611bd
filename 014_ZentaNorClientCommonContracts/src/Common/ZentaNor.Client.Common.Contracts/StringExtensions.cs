/*
 * Gives a printable form of any object: its ToString result, or the literal "<null>" when the
 * object is null.
 */
using System.Runtime.CompilerServices;

namespace ZentaNor.Client.Common.Contracts
{
    public static class StringExtensions
    {
        private const string NULL_FORMAT = "<null>";

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string ToStringOrNull(this object obj)
        {
            return obj != null ? obj.ToString() : NULL_FORMAT;
        }
    }
}
