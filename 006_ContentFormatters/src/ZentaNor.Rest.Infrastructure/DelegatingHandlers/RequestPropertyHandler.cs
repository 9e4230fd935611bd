using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZentaNor.Rest.Infrastructure.DelegatingHandlers
{
    /// <summary>Sets the given properties on each request it passes on (read by the progress handlers behind it).</summary>
    public class RequestPropertyHandler : DelegatingHandler
    {
        private readonly IDictionary<string, object> properties;

        public RequestPropertyHandler(IDictionary<string, object> properties)
        {
            this.properties = properties;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            foreach (var property in properties)
            {
                // These overwrite properties of the same key already on the request. Every request
                // gets the same values.
                request.Properties[property.Key] = property.Value;
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
