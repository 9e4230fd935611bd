using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The Splunk client that ClientModule registers; SplunkEventsUploader does the upload
    /// </summary>
    public class SplunkApiClient : ISplunkApiClient
    {
    }
}
