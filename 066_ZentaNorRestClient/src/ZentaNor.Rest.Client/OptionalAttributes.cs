using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Rest.Client
{
    /// <summary>Optional parts of a V2 document answer, chosen with the "select" parameter.</summary>
    [Flags]
    public enum OptionalAttributes : ulong
    {
        None = 0,
        EmailAttributes = 0x00000008,
        IncludeAcls = 0x00000010,
        DeletedStatus = 0x00000020,
        StandardAttributes = 0x00000100,
        StatusAttributes = 0x00000200,
        Versions = 0x00004000,
        DispNames = 0x00008000,
        DocAttachments = 0x00020000,
        CustomAttributes = 0x00040000,
        Sync = 0x00080000,
        Locations = 0x00100000,
        Containers = 0x00200000,
        ContainersAncestors = 0x400000000,
        UseLongName = 0x2000000000
    }

    public static class OptionNames
    {
        /// <summary>Names of the attributes set in <paramref name="attributes"/>, as the "select" parameter takes them.</summary>
        public static IEnumerable<string> ToNames(OptionalAttributes attributes)
        {
            return Enum.GetValues(typeof(OptionalAttributes))
                .Cast<OptionalAttributes>()
                .Where(attribute => attribute != OptionalAttributes.None && attributes.HasFlag(attribute))
                .Select(attribute => attribute.ToString());
        }
    }
}
