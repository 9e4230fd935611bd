/*
 * Wraps a sequence of strings as the single "envelopes" request parameter and hands the sequence
 * itself to the base as its value.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;

namespace ZentaNor.Rest.V2.Parameters
{
    public class EnvelopesParameter : RequestParameter<IEnumerable<string>>
    {
        public EnvelopesParameter(IEnumerable<string> envelopes) : base("envelopes", envelopes, false)
        {
        }
    }
}
