/*
 * Accumulates Membership enum entries into the "membership" value. Value reads the StringBuilder,
 * and the protected setter replaces the builder with one seeded from the given text.
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.Rest.V2.Parameters
{
    public class MembershipParameter : RequestParameter<string>
    {
        private StringBuilder valueBuilder;

        public MembershipParameter() : base("membership", default, false)
        {
            valueBuilder = new StringBuilder();
        }

        public override string Value { get => valueBuilder.ToString(); protected set => valueBuilder = new StringBuilder(value); }

        public MembershipParameter AppendValue(IEnumerable<Membership> attributesToAppend)
        {
            // Each entry is written with ToString, so its enum name is sent rather than its
            // number. A null sequence makes Select throw.
            valueBuilder.Append(string.Join(",", attributesToAppend.Select(attribute => attribute.ToString())));
            return this;
        }
    }
}
