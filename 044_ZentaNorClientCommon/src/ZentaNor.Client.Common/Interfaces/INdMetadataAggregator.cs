/*
 * Returns a StampInfo for a document's echo info through one call.
 */
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INdMetadataAggregator
    {
        StampInfo GetStamp(DocumentEchoInfo documentEchoInfo);
    }
}
