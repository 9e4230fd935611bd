using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Makes the ZentaNor stamp of a document from its echo: its id and version, where the client's settings place stamps.
    /// </summary>
    public class NdMetadataAggregator : INdMetadataAggregator
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        public NdMetadataAggregator(IEchoingServiceAdapter echoingServiceAdapter)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
        }

        public StampInfo GetStamp(DocumentEchoInfo documentEchoInfo)
            => new StampInfo
            {
                Text = $"{documentEchoInfo.Id} v{documentEchoInfo.VersionLabel ?? documentEchoInfo.Version.ToString()}",
                StampPosition = echoingServiceAdapter.GetStampLocation()
            };
    }
}
