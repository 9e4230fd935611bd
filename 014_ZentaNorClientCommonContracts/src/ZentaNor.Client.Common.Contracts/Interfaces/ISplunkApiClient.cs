namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// The Splunk client that the host registers (ClientModule); the events go up through ISplunkEventsUploader and the
    /// REST API's LogToSplunk, and no caller uses a member of it
    /// </summary>
    public interface ISplunkApiClient
    {
    }
}
