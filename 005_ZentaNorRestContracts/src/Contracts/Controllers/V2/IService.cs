using ZentaNor.Rest.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// Each list entry is one already JSON-encoded event; the Splunk token comes from client
    /// configuration, not from this call.
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// This method enables a client application to send their telemetry data to Splunk.
        /// This is accomplished by embedding the Splunk Authentication Token in your client application's configuration file. 
        /// </summary>
        /// <param name="splunkEvents">A list of JSON encoded strings</param>
        OperationResult LogToSplunk(List<string> splunkEvents, System.Threading.CancellationToken cancellationToken = default);
    }
}
