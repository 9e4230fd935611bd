/*
 * Passes each HTTP response whose status is outside the 2xx success range to the action logger;
 * successful responses are not logged.
 */
using System.Net.Http;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class WebResponseHandler: IWebResponseHandler
    {
        private readonly IActionLogger actionLogger;

        public WebResponseHandler(IActionLogger actionLogger)
        {
            this.actionLogger = actionLogger;
        }

        public void Handle(HttpResponseMessage message)
        {
            if (!message.IsSuccessStatusCode)
            {
                actionLogger.Log(message);
            }
        }
    }
}
