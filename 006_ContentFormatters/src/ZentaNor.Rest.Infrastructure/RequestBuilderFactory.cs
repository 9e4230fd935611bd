/*
 * Factory that creates a new request builder on each Get call, passing every builder the same
 * client data.
 */
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Rest.Infrastructure.RequestBuilder;

namespace ZentaNor.Rest.Infrastructure
{
    public class RequestBuilderFactory : IRequestBuilderFactory
    {
        private readonly IClientData clientData;

        public RequestBuilderFactory(IClientData clientData)
        {
            this.clientData = clientData;
        }

        public IRequestBuilder Get()
        {
            return new HttpRequestBuilder(clientData);
        }
    }
}
