/*
 * Wraps an integer as the "indexpriority" request parameter and passes it to the base unchanged.
 */
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class IndexingPriorityParameter : RequestParameter<int>
    {
        public IndexingPriorityParameter(int value) : base("indexpriority", value, false)
        {
        }
    }
}
