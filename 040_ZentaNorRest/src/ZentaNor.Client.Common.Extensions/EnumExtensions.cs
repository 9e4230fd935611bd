/*
 * Returns every declared value of the input's enum type that input.HasFlag accepts, which includes
 * any zero-valued member.
 */
namespace ZentaNor.Client.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class EnumExtensions
    {
        public static IEnumerable<Enum> GetFlags(this Enum input) => Enum.GetValues(input.GetType())
            .OfType<Enum>()
            .Where(input.HasFlag);
    }
}
