/*
 * Sends standardAttributes as a one-entry dictionary whose aclStatus entry is set by SetValue.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;

namespace ZentaNor.Rest.V1.Parameters
{
    public class FreezAclParameter : RequestParameter<Dictionary<string, string>>
    {
        public FreezAclParameter() : base("standardAttributes", null)
        {
        }

        public FreezAclParameter SetValue(bool value)
        {
            // True maps to "frozen" and false to "thawed"; until SetValue is called the value is
            // null.
            Value = new Dictionary<string, string> { { "aclStatus", value ? "frozen" : "thawed" } };
            return this;
        }
    }
}
