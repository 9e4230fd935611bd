/*
 * Holds a ListFlags bit set and computes the "listflags" value by joining the flags that GetFlags
 * returns with commas. The base gets an empty string because Value is overridden. AppendFlags sets
 * bits with OR. RemoveFlags clears them with AND NOT, so removing an unset flag changes nothing.
 */
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class ListFlagsParameter : RequestParameter<string>
    {
        private ListFlags value;

        public ListFlagsParameter(ListFlags value) : base("listflags", string.Empty, false)
        {
            this.value = value;
        }

        public override string Value => string.Join(",", value.GetFlags());

        public void AppendFlags(ListFlags listFlags)
        {
            value |= listFlags;
        }

        public void RemoveFlags(ListFlags listFlags)
        {
            value = value & ~listFlags;
        }
    }
}
