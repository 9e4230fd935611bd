using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Decorators
{
    using Logger = Microsoft.Practices.EnterpriseLibrary.Logging.Logger;

    /// <summary>
    /// The log the trace decorators write to: the Enterprise Library log, under the message's category ("Trace", "Exception"),
    /// as the trace call handlers of the older generation wrote.
    /// </summary>
    public class NdLogger : INdLogger
    {
        public void Write(string message, string logCategory)
        {
            Logger.Write(message, logCategory);
        }
    }
}
